#!/usr/bin/env python3
"""SQL Server stand-in, used because SQL Server can't run here: a small TDS 7.4 server that Mono's own
System.Data.SqlClient talks to unchanged (Data Source=127.0.0.1,PORT;Initial Catalog=TSB;User ID=sa;
Password=x;Encrypt=false - any login is accepted). Database NAME (LOGIN7's) is the SQLite file
DIR/NAME.sqlite3; each T-SQL statement is rewritten to SQLite and run there (tsql.py).

  server.py --port PORT --data DIR [--db NAME=schema.sql[,rows.sql]]... [-v]   prints `listening on ...`
  server.py --data DIR [--db NAME=...] --load NAME extra.sql...                runs .sql files, no server

A --db database is created from its .sql files when its file does not exist; other names start empty.
"""
import argparse, datetime as dt, decimal, os, socketserver, struct, sys, traceback, uuid

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
sys.dont_write_bytecode = True  # no __pycache__ in the checkout
import tsql  # noqa: E402
from tsql import SqlError  # noqa: E402

COLL = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS
CURCMD = {'SELECT': 0xC1, 'INSERT': 0xC3, 'DELETE': 0xC4, 'UPDATE': 0xC5}
D0, D1 = dt.datetime(1900, 1, 1), dt.datetime(1, 1, 1)
FIXED = {0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x3A: 4, 0x3B: 4, 0x3C: 8, 0x3D: 8, 0x3E: 8, 0x7A: 4, 0x7F: 8, 0x1F: 0}
USHORT = (0xA5, 0xA7, 0xAD, 0xAF, 0xE7, 0xEF)  # (var)binary, (var)char, nvarchar, nchar


def bvar(s):
    b = s.encode('utf-16-le')
    return bytes([len(b) // 2]) + b


def token(tok, body):
    return bytes([tok]) + struct.pack('<H', len(body)) + body


def done(status=0, cmd=0, count=0, tok=0xFD):  # DONE / DONEPROC (0xFE) / DONEINPROC (0xFF)
    return struct.pack('<BHHQ', tok, status, cmd, count)


def envchange(typ, new, old):
    return token(0xE3, bytes([typ]) + new + old)


def error_tok(e, cls=16):
    msg = str(e)[:4000].encode('utf-16-le')
    return token(0xAA, struct.pack('<iBBH', e.number, 1, cls, len(msg) // 2) + msg + bvar('SQLSTANDIN') + bvar('')
                 + struct.pack('<i', 1))


class Reader:
    def __init__(self, data):
        self.d, self.p = data, 0

    def read(self, n):
        if self.p + n > len(self.d):
            raise SqlError('stand-in: truncated request')
        self.p += n
        return self.d[self.p - n:self.p]

    def un(self, fmt):
        return struct.unpack('<' + fmt, self.read(struct.calcsize('<' + fmt)))[0]

    def bvarchar(self):
        return self.read(2 * self.un('B')).decode('utf-16-le')

    def skip_headers(self):  # ALL_HEADERS (transaction descriptor etc.)
        self.read(self.un('I') - 4)
        return self

    def plp(self):
        if self.un('Q') == 0xFFFFFFFFFFFFFFFF:
            return None
        parts = []
        while True:
            n = self.un('I')
            if n == 0:
                return b''.join(parts)
            parts.append(self.read(n))


def read_param(r):
    """One RPC parameter -> (name, status flags, Python value)."""
    name, status, t, ti = r.bvarchar(), r.un('B'), r.un('B'), {}
    if t in (0x24, 0x26, 0x68, 0x6D, 0x6E, 0x6F):
        r.un('B')
    elif t in (0x37, 0x3F, 0x6A, 0x6C, 0x29, 0x2A, 0x2B):  # decimal/numeric (len, precision, scale), time types
        r.read(2 * (t in (0x37, 0x3F, 0x6A, 0x6C)))
        ti['scale'] = r.un('B')
    elif t in USHORT:
        ti['max'], ti['coll'] = r.un('H'), r.read(5) if t in (0xA7, 0xAF, 0xE7, 0xEF) else b''
    elif t in (0x22, 0x23, 0x63):  # image, text, ntext
        r.un('I')
        ti['coll'] = r.read(5) if t != 0x22 else b''
    elif t == 0xF1:  # xml
        if r.un('B'):
            r.bvarchar(), r.bvarchar(), r.read(2 * r.un('H'))
    elif t not in FIXED and t != 0x28:
        raise SqlError('The SQL Server stand-in does not support parameter type 0x%02X (%s).' % (t, name))
    if t in FIXED:
        b = r.read(FIXED[t]) if t != 0x1F else None
    elif t == 0xF1 or t in USHORT and ti['max'] == 0xFFFF:
        b = r.plp()
    elif t in USHORT or t in (0x22, 0x23, 0x63):
        n = r.un('H' if t in USHORT else 'I')
        b = None if n in (0xFFFF, 0xFFFFFFFF) else r.read(n)
    else:
        n = r.un('B')
        b = r.read(n) if n else None
    return name, status, None if b is None else decode(t, ti, b)


def decode(t, ti, b):
    le = lambda x, signed=False: int.from_bytes(x, 'little', signed=signed)
    if t in (0x26, 0x30, 0x34, 0x38, 0x7F):
        return le(b, len(b) > 1)
    if t in (0x68, 0x32):
        return int(b[0] != 0)
    if t in (0x6D, 0x3B, 0x3E):
        return struct.unpack('<f' if len(b) == 4 else '<d', b)[0]
    if t in (0x6E, 0x3C, 0x7A):  # money: 4 bytes, or high then low half of 8 bytes; units of 1/10000
        return decimal.Decimal(le(b, True) if len(b) == 4 else le(b[4:] + b[:4], True)).scaleb(-4)
    if t in (0x37, 0x3F, 0x6A, 0x6C):
        return decimal.Decimal(le(b[1:])).scaleb(-ti['scale']) * (1 if b[0] else -1)
    if t in (0x6F, 0x3D, 0x3A):  # datetime: days since 1900 + 1/300 s; smalldatetime: days + minutes
        return D0 + (dt.timedelta(days=le(b[:2]), minutes=le(b[2:])) if len(b) == 4 else
                     dt.timedelta(days=le(b[:4], True), milliseconds=round(le(b[4:]) * 10 / 3)))
    if t in (0x28, 0x29, 0x2A, 0x2B):  # date, time, datetime2, datetimeoffset
        tl = 0 if t == 0x28 else 3 if ti['scale'] < 3 else 4 if ti['scale'] < 5 else 5
        v = dt.timedelta(microseconds=le(b[:tl]) * 10 ** 6 // 10 ** ti['scale']) if tl else dt.timedelta()
        v += D1 + dt.timedelta(days=le(b[tl:tl + 3])) if t != 0x29 else D0
        return str(v.time()) if t == 0x29 else v + dt.timedelta(minutes=le(b[tl + 3:], True)) if t == 0x2B else v
    if t == 0x24:
        return str(uuid.UUID(bytes_le=b)).upper()
    if t in (0xE7, 0xEF, 0x63, 0xF1):
        return b.decode('utf-16-le', 'replace')
    if t in (0xA7, 0xAF, 0x23):
        return b.decode({0x0404: 'cp950', 0x0804: 'cp936', 0x0411: 'cp932'}.get(le(ti['coll'][:2]), 'cp1252'), 'replace')
    return bytes(b)


def sqlite_value(v):
    if isinstance(v, dt.datetime):
        return tsql.fmt_dt(v)
    if isinstance(v, decimal.Decimal):
        return int(v) if v == v.to_integral_value() else float(v)
    return v


def rowset(cols, rows):
    """COLMETADATA + ROW tokens; strings/binaries longer than 4000 chars/8000 bytes go as MAX (PLP)."""
    big = [t[0] in ('str', 'bin') and any(v is not None and len(v) > (4000 if t[0] == 'str' else 8000)
                                          for v in (r[j] for r in rows)) for j, (_, t) in enumerate(cols)]
    out = [b'\x81' + struct.pack('<H', len(cols))]
    for (name, t), long in zip(cols, big):
        k = t[0]  # user type, flags (nullable, updatable), TYPE_INFO, name
        out.append(struct.pack('<IH', 0, 0x0009) + (
            bytes([0x26, t[1]]) if k == 'int' else bytes([0x6A, 17, t[1], t[2]]) if k == 'dec' else
            {'bit': b'\x68\x01', 'money': b'\x6E\x08', 'float': b'\x6D\x08', 'dt': b'\x6F\x08'}.get(k) or
            (b'\xE7' if k == 'str' else b'\xA5') + struct.pack('<H', 0xFFFF if long else 8000) + COLL * (k == 'str'))
            + bvar(name[:128]))
    for r in rows:
        out.append(b'\xD1' + b''.join(value(t, v, long) for (_, t), v, long in zip(cols, r, big)))
    return b''.join(out)


def value(t, v, long):
    k = t[0]
    if v is None:
        return (b'\xFF' * 8 if long else b'\xFF\xFF') if k in ('str', 'bin') else b'\x00'
    if k == 'int':
        return bytes([t[1]]) + v.to_bytes(t[1], 'little', signed=True)
    if k == 'bit':
        return bytes([1, v])
    if k == 'money':
        n = int(v.scaleb(4))
        return b'\x08' + struct.pack('<iI', n >> 32, n & 0xFFFFFFFF)
    if k == 'dec':
        return bytes([17, v >= 0]) + int(abs(v).scaleb(t[2])).to_bytes(16, 'little')
    if k == 'float':
        return b'\x08' + struct.pack('<d', v)
    if k == 'dt':
        d = v - D0
        ticks = round((d.seconds + d.microseconds / 1e6) * 300)
        return b'\x08' + struct.pack('<iI', d.days + ticks // 25920000, ticks % 25920000)
    b = v.encode('utf-16-le') if k == 'str' else v
    if long:
        return struct.pack('<QI', len(b), len(b)) + b + b'\0' * 4 if b else b'\0' * 12
    return struct.pack('<H', len(b)) + b


class Handler(socketserver.BaseRequestHandler):
    """One client connection: reads TDS messages, answers with tabular-result messages (type 4)."""

    def handle(self):
        self.psize, self.sess, self.txn, self.pid = 4096, None, 0, 0
        try:
            while True:
                typ, status, data = self.read_msg()
                try:
                    if status & 0x08 and self.sess:  # reset connection (a pooled connection taken again)
                        self.sess.rollback()
                    h = {0x12: self.prelogin, 0x10: self.login, 0x01: self.batch, 0x03: self.rpc, 0x0E: self.tm,
                         0x06: lambda d: self.send(done(0x20))}.get(typ)  # 0x06: attention
                    if not h:
                        raise SqlError('The SQL Server stand-in does not handle TDS message type %d.' % typ)
                    h(data)
                except SqlError as e:
                    self.send(error_tok(e) + done(2))
        except (ConnectionError, OSError, EOFError):
            pass
        finally:
            if self.sess:
                self.sess.close()

    def recv(self, n):
        b = b''
        while len(b) < n:
            c = self.request.recv(n - len(b))
            if not c:
                raise EOFError
            b += c
        return b

    def read_msg(self):
        parts, first = [], None
        while True:
            typ, status, length = struct.unpack('>BBH', self.recv(8)[:4])
            first = first or (typ, status)
            parts.append(self.recv(length - 8))
            if status & 0x01:  # end of message
                return first[0], first[1], b''.join(parts)

    def send(self, data):
        size, out = self.psize - 8, []
        for i in range(0, max(len(data), 1), size):
            self.pid = (self.pid + 1) % 256
            c = data[i:i + size]
            out.append(struct.pack('>BBHHBB', 4, i + size >= len(data), len(c) + 8, 0x33, self.pid, 0) + c)
        self.request.sendall(b''.join(out))

    def prelogin(self, data):  # VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS
        opts, head, body = [(0, bytes([15, 0, 7, 0xD0, 0, 0])), (1, b'\x02'), (2, b'\0'), (3, b''), (4, b'\0')], b'', b''
        for t, v in opts:
            head += struct.pack('>BHH', t, 5 * len(opts) + 1 + len(body), len(v))
            body += v
        self.send(head + b'\xFF' + body)

    def login(self, data):
        ib, cch = struct.unpack_from('<HH', data, 68)  # LOGIN7's database
        db = data[ib:ib + 2 * cch].decode('utf-16-le') or 'master'
        db = self.server.names.get(db.lower(), db)  # database names are case-insensitive
        try:
            self.sess = tsql.Session(tsql.ensure_db(self.server.data, db, self.server.scripts.get(db.lower(), ())))
        except SqlError as e:
            return self.send(error_tok(e, 14) + done(2))
        self.psize = min(max(struct.unpack_from('<I', data, 8)[0], 512), 32767)
        self.send(envchange(1, bvar(db), bvar('master')) + envchange(7, b'\x05' + COLL, b'\0')
                  + token(0xAD, b'\x01\x74\0\0\x04' + bvar('Microsoft SQL Server') + bytes([15, 0, 7, 0xD0]))  # LOGINACK
                  + envchange(4, bvar(str(self.psize)), bvar('4096')) + done())

    def batch(self, data):
        r = Reader(data).skip_headers()
        self.results(self.session().run(data[r.p:].decode('utf-16-le', 'replace')), False)

    def rpc(self, data):
        r = Reader(data).skip_headers()
        n = r.un('H')
        proc = r.un('H') if n == 0xFFFF else r.read(2 * n).decode('utf-16-le')
        r.un('H')
        params = []
        while r.p < len(data) and data[r.p] not in (0x80, 0xFF, 0xFE):
            params.append(read_param(r))
        if proc not in (10, 'sp_executesql') or not params:
            raise SqlError("Could not find stored procedure '%s' (the stand-in runs sp_executesql only)." % proc, 2812)
        values = {}
        for name, status, v in params[2:]:
            if status & 0x02:  # a parameter whose Value is null (not DBNull) comes as "default"
                raise SqlError("The parameterized query '(%s)%s' expects the parameter '%s', which was not supplied."
                               % (params[1][2], (params[0][2] or '')[:60], name), 8178)
            values[name.lstrip('@').lower()] = sqlite_value(v)
        self.results(self.session().run(params[0][2] or '', values), True)

    def session(self):
        if not self.sess:
            raise SqlError('Login failed.', 18456)
        return self.sess

    def txchange(self, kind):  # ENVCHANGE begin (8) / commit (9) / rollback (10) with an 8-byte descriptor
        if kind == 'begin':
            self.txn += 1
            return envchange(8, b'\x08' + struct.pack('<Q', self.txn), b'\0')
        return envchange(9 if kind == 'commit' else 10, b'\0', b'\x08' + struct.pack('<Q', self.txn))

    def tm(self, data):  # transaction manager: 5 begin, 7 commit, 8 rollback (SqlTransaction, TransactionScope)
        r = Reader(data).skip_headers()
        req, s, out = r.un('H'), self.session(), b''
        if req == 5:
            s.begin()
            out = self.txchange('begin')
        elif req in (7, 8):
            r.bvarchar()
            flags = r.un('B') if r.p < len(data) else 0
            s.commit(all_levels=True) if req == 7 else s.rollback()
            out = self.txchange('commit' if req == 7 else 'rollback')
            if flags & 1:  # and begin a new one
                s.begin()
                out += self.txchange('begin')
        elif req != 9:
            raise SqlError('Distributed transactions are not supported by the SQL Server stand-in.', 8501)
        self.send(out + done())

    def results(self, gen, rpc):
        out, err, tok = [], None, 0xFF if rpc else 0xFD
        try:
            for r in gen:
                out.append(rowset(r[1], r[2]) + done(0x11, 0xC1, len(r[2]), tok) if r[0] == 'rows' else
                           done(0x11, CURCMD.get(r[2], 0), max(r[1], 0), tok) if r[0] == 'count' else self.txchange(r[1]))
        except SqlError as e:
            err = e
        except Exception as e:
            traceback.print_exc()
            err = SqlError('SQL Server stand-in internal error: %r' % e)
        out += [error_tok(err)] if err else []
        out += [b'\x79\0\0\0\0' + done(2 * bool(err), 0xE0, 0, 0xFE)] if rpc else [done(2 * bool(err))]
        self.send(b''.join(out))


def main():
    ap = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    ap.add_argument('--port', type=int, help='TCP port on 127.0.0.1')
    ap.add_argument('--data', required=True, help='folder of the SQLite files (NAME.sqlite3)')
    ap.add_argument('--db', action='append', default=[], metavar='NAME=a.sql[,b.sql]',
                    help='database NAME is created from these .sql files when its file does not exist')
    ap.add_argument('--load', nargs='+', metavar=('NAME', 'FILE.sql'), help='run .sql files into NAME and exit')
    ap.add_argument('-v', '--verbose', action='store_true', help='log every SQLite statement to stderr')
    a = ap.parse_args()
    tsql.Session.verbose = a.verbose
    os.makedirs(a.data, exist_ok=True)
    dbs = [d.partition('=') for d in a.db]
    names = {n.lower(): n for n, _, _ in dbs}
    scripts = {n.lower(): [os.path.abspath(f) for f in files.split(',') if f] for n, _, files in dbs}
    try:
        for key in ([a.load[0].lower()] if a.load else names):
            path = tsql.ensure_db(a.data, names.get(key, key if not a.load else a.load[0]), scripts.get(key, ()))
        if a.load:
            s = tsql.Session(path)
            try:
                for f in a.load[1:]:
                    s.run_script(f)
            finally:
                s.close()
            return print('loaded %d file(s) into %s' % (len(a.load) - 1, path), flush=True)
    except SqlError as e:
        sys.exit('error: %s' % e)
    if not a.port:
        ap.error('--port is required to start the server')
    srv = socketserver.ThreadingTCPServer(('127.0.0.1', a.port), Handler, bind_and_activate=False)
    srv.daemon_threads = srv.allow_reuse_address = True
    srv.server_bind()
    srv.server_activate()
    srv.data, srv.scripts, srv.names = a.data, scripts, names
    print('listening on 127.0.0.1:%d' % a.port, flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
