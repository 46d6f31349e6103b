# Stand-in for SQL Server: speaks just enough TDS for SQLServerLocator.GetCatalogs.
# python3 stubs/sqlserver.py PORT USER PASSWORD DATABASE...  (prints the port it listens on)
import socketserver, struct, sys

port, user, password, databases = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4:]
collation = b'\x09\x04\xd0\x00\x34'


def text(value, size):
    data = value.encode('utf-16-le')
    return (len(data) // 2).to_bytes(size, 'little') + data


def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def field(message, at):
    offset, length = struct.unpack_from('<HH', message, at)
    return message[offset:offset + 2 * length]


class Handler(socketserver.StreamRequestHandler):
    def send(self, payload):
        self.wfile.write(struct.pack('>BBHI', 4, 1, len(payload) + 8, 1) + payload)

    def handle(self):
        for header in iter(lambda: self.rfile.read(8), b''):
            kind, length = struct.unpack('>BxH4x', header)
            message = self.rfile.read(length - 8)
            if kind == 0x12:
                self.send(b'\x00\x00\x0b\x00\x06\x01\x00\x11\x00\x01\xff\x0f\x00\x07\xd0\x00\x00\x02')
            elif kind == 0x10:
                name = field(message, 40).decode('utf-16-le')
                secret = bytes((b ^ 0xA5) >> 4 | ((b ^ 0xA5) & 15) << 4 for b in field(message, 44))
                if (name, secret.decode('utf-16-le')) != (user, password):
                    error = struct.pack('<IBB', 18456, 1, 14) + text("Login failed for user '%s'." % name, 2)
                    return self.send(token(0xAA, error + bytes(6)) + done(2))
                ack = b'\x01\x74\x00\x00\x04' + text('stand-in', 1) + b'\x0f\x00\x07\xd0'
                self.send(token(0xAD, ack) + token(0xE3, b'\x07\x05' + collation + b'\x00') + done(0))
            else:
                rows = b''.join(b'\xd1' + struct.pack('<H', len(data)) + data for data in (name.encode('utf-16-le') for name in databases))
                columns = struct.pack('<BHIHBH', 0x81, 1, 0, 1, 0xE7, 256) + collation + text('database_name', 1)
                self.send(columns + rows + done(0x10, len(databases)))


socketserver.ThreadingTCPServer.allow_reuse_address = True
server = socketserver.ThreadingTCPServer(('127.0.0.1', port), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
