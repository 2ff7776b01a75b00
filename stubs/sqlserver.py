"""A stand-in for Microsoft SQL Server, for running ExecuteSPs here (no SQL Server can be had on this machine).

Speaks just enough TDS for System.Data.SqlClient: PRELOGIN (no TLS), LOGIN7 and SQL batches.
The databases are the files DATA_FOLDER/NAME.sql. The query of Sys.SYSDATABASES by a LIKE pattern
lists them; every other batch is appended to the file of the connection's database, followed by GO.

Usage: python3 stubs/sqlserver.py DATA_FOLDER PORT USER PASSWORD
"""
import os
import re
import socketserver
import struct
import sys
import threading

DATABASES_QUERY = re.compile(
    r"\s*SELECT\s+\*\s+FROM\s+Sys\.SYSDATABASES\s+where\s+name\s+like\s+'([^']*)'\s+Order\s+By\s+Name\s+(asc|desc)\s*$",
    re.IGNORECASE)


def ucs2(text):
    return text.encode("utf-16-le")


def b_varchar(text):
    return bytes([len(text)]) + ucs2(text)


def done(status, count=0):
    return struct.pack("<BHHQ", 0xFD, status, 0xC1, count)


def error(number, message):
    body = (struct.pack("<iBB", number, 1, 14) + struct.pack("<H", len(message)) + ucs2(message)
            + b_varchar("sqlserver.py") + b_varchar("") + struct.pack("<i", 1))
    return struct.pack("<BH", 0xAA, len(body)) + body + done(0x02)


def like(pattern, name):
    regex = "".join(".*" if c == "%" else "." if c == "_" else re.escape(c) for c in pattern)
    return re.fullmatch(regex, name, re.IGNORECASE) is not None


class Connection(socketserver.BaseRequestHandler):
    def read_message(self):
        message = b""
        while True:
            header = self.read_exactly(8)
            if header is None:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            message += self.read_exactly(length - 8)
            if status & 0x01:
                return kind, message

    def read_exactly(self, size):
        data = b""
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, payload):
        chunks = [payload[i:i + 4088] for i in range(0, len(payload), 4088)] or [b""]
        for number, chunk in enumerate(chunks, 1):
            status = 0x01 if number == len(chunks) else 0x00
            self.request.sendall(struct.pack(">BBHHBB", 0x04, status, len(chunk) + 8, 0, number % 256, 0) + chunk)

    def handle(self):
        self.database = None
        while True:
            kind, message = self.read_message()
            if kind is None:
                return
            if kind == 0x12:
                self.send(self.prelogin())
            elif kind == 0x10:
                reply = self.login(message)
                self.send(reply)
                if self.database is None:
                    return
            elif kind == 0x01:
                header_length = struct.unpack("<I", message[:4])[0]
                self.send(self.batch(message[header_length:].decode("utf-16-le")))

    def prelogin(self):
        options = [(0x00, bytes([16, 0, 0, 0, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
        offset = len(options) * 5 + 1
        table, data = b"", b""
        for token, value in options:
            table += struct.pack(">BHH", token, offset + len(data), len(value))
            data += value
        return table + b"\xff" + data

    def login(self, message):
        def field(index):
            offset, length = struct.unpack("<HH", message[36 + index * 4:40 + index * 4])
            return message[offset:offset + length * 2]
        user = field(1).decode("utf-16-le")
        password = bytes(((b ^ 0xA5) >> 4) | (((b ^ 0xA5) & 0x0F) << 4) for b in field(2)).decode("utf-16-le")
        database = field(8).decode("utf-16-le")
        server = self.server
        if user != server.user or password != server.password:
            return error(18456, "Login failed for user '%s'." % user)
        if not os.path.isfile(os.path.join(server.folder, database + ".sql")):
            return error(4060, 'Cannot open database "%s" requested by the login. The login failed.' % database)
        self.database = database
        envchange = b"\x01" + b_varchar(database) + b_varchar("master")
        program = b"\x01" + struct.pack(">I", 0x74000004) + b_varchar("sqlserver.py") + bytes([16, 0, 0, 0])
        return (struct.pack("<BH", 0xE3, len(envchange)) + envchange
                + struct.pack("<BH", 0xAD, len(program)) + program + done(0x00))

    def batch(self, text):
        query = DATABASES_QUERY.match(text)
        if query is None:
            with self.server.lock, open(os.path.join(self.server.folder, self.database + ".sql"), "a") as file:
                file.write(text + "\nGO\n")
            return done(0x00)
        pattern, order = query.groups()
        names = sorted((f[:-4] for f in os.listdir(self.server.folder) if f.endswith(".sql") and like(pattern, f[:-4])),
                       key=str.lower, reverse=order.lower() == "desc")
        column = struct.pack("<IHBH", 0, 0x09, 0xE7, 256) + bytes([0x09, 0x04, 0xD0, 0x00, 0x34]) + b_varchar("name")
        rows = b"".join(b"\xd1" + struct.pack("<H", len(ucs2(name))) + ucs2(name) for name in names)
        return b"\x81" + struct.pack("<H", 1) + column + rows + done(0x10, len(names))


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == "__main__":
    folder, port, user, password = sys.argv[1:5]
    server = Server(("127.0.0.1", int(port)), Connection)
    server.folder, server.user, server.password, server.lock = folder, user, password, threading.Lock()
    server.serve_forever()
