#!/usr/bin/env python3
"""Stand-in for the service desk's SQL Server: a small TDS server over a SQLite database.

A working replacement, not SQL Server: it answers PRELOGIN without encryption, checks LOGIN7
against the user and password it is started with (a wrong one gets SQL Server's login error),
and runs each SQL batch on a SQLite database built from a SQL file, sending back the columns and
rows (text as nvarchar, whole numbers as int, other numbers as float) and a DONE, or an ERROR
token when the SQL fails.

Usage: server.py PORT USER PASSWORD SQLFILE   (listens on 127.0.0.1:PORT)
"""
import socketserver
import sqlite3
import struct
import sys
import threading

PRELOGIN, LOGIN7, SQLBATCH, ATTENTION, REPLY = 0x12, 0x10, 0x01, 0x06, 0x04
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General_CI_AS


def us_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<H", len(text)) + data


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def done(status=0, rows=0, command=0):
    return struct.pack("<BHHQ", 0xFD, status, command, rows)


def error(number, message, severity=16):
    body = struct.pack("<iBB", number, 1, severity) + us_varchar(message) + b_varchar("stand-in") + b_varchar("") + struct.pack("<i", 1)
    return struct.pack("<BH", 0xAA, len(body)) + body


def env_change(kind, new, old):
    body = bytes([kind]) + b_varchar(new) + b_varchar(old)
    return struct.pack("<BH", 0xE3, len(body)) + body


def column_kind(values):
    value = next((v for v in values if v is not None), "")
    if isinstance(value, int) and not isinstance(value, bool) and all(v is None or -2**31 <= v < 2**31 for v in values):
        return "int"
    return "float" if isinstance(value, (int, float)) else "text"


def result_set(names, rows):
    kinds = [column_kind([r[i] for r in rows]) for i in range(len(names))]
    meta = struct.pack("<BH", 0x81, len(names))
    for name, kind in zip(names, kinds):
        meta += struct.pack("<IH", 0, 0x0001)  # user type, nullable
        if kind == "int":
            meta += bytes([0x26, 4])
        elif kind == "float":
            meta += bytes([0x6D, 8])
        else:
            meta += bytes([0xE7]) + struct.pack("<H", 8000) + COLLATION
        meta += b_varchar(name)
    data = b""
    for row in rows:
        data += bytes([0xD1])
        for value, kind in zip(row, kinds):
            if value is None:
                data += b"\x00" if kind != "text" else b"\xff\xff"
            elif kind == "int":
                data += b"\x04" + struct.pack("<i", value)
            elif kind == "float":
                data += b"\x08" + struct.pack("<d", float(value))
            else:
                text = str(value).encode("utf-16-le")
                data += struct.pack("<H", len(text)) + text
    return meta + data + done(0x0010, len(rows), 0xC1)


class Handler(socketserver.BaseRequestHandler):
    def read_message(self):
        kind, payload = None, b""
        while True:
            header = self.read_exact(8)
            if header is None:
                return None, None
            kind, status, length = header[0], header[1], struct.unpack(">H", header[2:4])[0]
            payload += self.read_exact(length - 8) or b""
            if status & 0x01:
                return kind, payload

    def read_exact(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, payload, size=4096):
        chunks = [payload[i:i + size - 8] for i in range(0, len(payload), size - 8)] or [b""]
        for number, chunk in enumerate(chunks):
            last = number == len(chunks) - 1
            self.request.sendall(struct.pack(">BBHHBB", REPLY, 1 if last else 0, len(chunk) + 8, 0, (number + 1) % 256, 0) + chunk)

    def handle(self):
        while True:
            kind, payload = self.read_message()
            if kind is None:
                return
            if kind == PRELOGIN:
                self.send(self.prelogin())
            elif kind == LOGIN7:
                if not self.login(payload):
                    return
            elif kind == SQLBATCH:
                self.send(self.batch(payload))
            elif kind == ATTENTION:
                self.send(done(0x0020))

    def prelogin(self):
        options = [(0x00, bytes([15, 0, 0x07, 0xD0, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
        offset, head, body = 5 * len(options) + 1, b"", b""
        for token, data in options:
            head += struct.pack(">BHH", token, offset + len(body), len(data))
            body += data
        return head + b"\xff" + body

    def login(self, payload):
        def field(position):
            offset, length = struct.unpack("<HH", payload[position:position + 4])
            return payload[offset:offset + 2 * length]
        user = field(40).decode("utf-16-le")
        password = bytes((((b ^ 0xA5) << 4) & 0xF0) | ((b ^ 0xA5) >> 4) for b in field(44)).decode("utf-16-le")
        self.version = payload[4:8][::-1]
        if (user, password) != (self.server.user, self.server.password):
            self.send(error(18456, "Login failed for user '%s'." % user, 14) + done(0x0002))
            return False
        ack = b"\x01" + self.version + b_varchar("Microsoft SQL Server") + bytes([15, 0, 0x07, 0xD0])
        self.send(env_change(1, "halo", "master") + env_change(4, "4096", "4096")
                  + struct.pack("<BH", 0xAD, len(ack)) + ack + done())
        return True

    def batch(self, payload):
        headers = struct.unpack("<I", payload[:4])[0] if len(payload) >= 4 and payload[2:4] == b"\x00\x00" else 0
        sql = payload[headers:].decode("utf-16-le")
        try:
            with self.server.lock:
                cursor = self.server.db.execute(sql)
                rows = cursor.fetchall()
        except sqlite3.Error as e:
            return error(102, str(e)) + done(0x0002)
        if cursor.description is None:
            return done(0x0010, max(cursor.rowcount, 0))
        return result_set([d[0] for d in cursor.description], rows)


def main():
    port, user, password, sql_file = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(("127.0.0.1", port), Handler)
    server.daemon_threads = True
    server.user, server.password, server.lock = user, password, threading.Lock()
    server.db = sqlite3.connect(":memory:", check_same_thread=False)
    with open(sql_file, encoding="utf-8") as f:
        server.db.executescript(f.read())
    server.serve_forever()


if __name__ == "__main__":
    main()
