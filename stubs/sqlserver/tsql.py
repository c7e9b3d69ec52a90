"""T-SQL on SQLite, for the SQL Server stand-in (server.py): SQL Server can't run here.

A batch is tokenized, split into statements, each statement rewritten to SQLite SQL and run on the
database's SQLite file. Result columns get SQL Server types from the declared column types (sqlite3
converters tag every value of a declared column), else from table column names (AtsbMoney ->
tsbMoney), else from the values.
"""
import calendar, datetime as dt, decimal, math, os, re, sqlite3, sys, threading, uuid

D = decimal.Decimal
INTS = {'int', 'integer', 'bigint', 'smallint', 'tinyint'}
NUMS = {'decimal', 'numeric', 'money', 'smallmoney', 'float', 'real'}
DATES = {'datetime', 'smalldatetime', 'date', 'datetime2', 'datetimeoffset'}
STRS = {'char', 'varchar', 'nchar', 'nvarchar', 'text', 'ntext', 'sysname', 'xml', 'uniqueidentifier'}
BINS = {'binary', 'varbinary', 'image'}


class SqlError(Exception):
    def __init__(self, msg, number=50000):
        super().__init__(msg)
        self.number = number


def log(msg):
    print('[sqlserver] ' + msg, file=sys.stderr, flush=True)


# ----------------------------------------------------------------------------- values
DT_RE = re.compile(r"\s*(\d{4})[-/.]?(\d\d?)[-/.]?(\d\d?)(?:[ T]+(\d\d?):(\d\d?)(?::(\d\d?)(?:[.:](\d{1,7}))?)?"
                   r"\s*([AaPp][Mm])?)?\s*$")


def parse_dt(v):
    if v is None or isinstance(v, dt.datetime):
        return v
    if isinstance(v, (int, float)):
        return dt.datetime(1900, 1, 1) + dt.timedelta(days=v)
    v = v.decode() if isinstance(v, bytes) else v
    m = DT_RE.match(v if v.strip() else '1900-01-01')  # '' is 1900-01-01 in SQL Server
    if not m:
        return None
    y, mo, d, h, mi, s, f, ap = m.groups()
    h = int(h or 0) % 12 + 12 * (ap.lower() == 'pm') if ap else int(h or 0)
    try:
        return dt.datetime(int(y), int(mo), int(d), h, int(mi or 0), int(s or 0), int((f or '0').ljust(6, '0')[:6]))
    except ValueError:
        return None


def fmt_dt(d, date_only=False):  # the one text form datetimes are kept in
    return d.strftime('%Y-%m-%d') if date_only else d.strftime('%Y-%m-%d %H:%M:%S.') + '%03d' % (d.microsecond // 1000)


def num_str(v):
    if isinstance(v, float):
        return str(int(v)) if v.is_integer() and abs(v) < 1e15 else repr(v)
    return v.decode('utf-8', 'replace') if isinstance(v, bytes) else str(v)


def to_num(v):
    if isinstance(v, (int, float)):
        return v
    s = num_str(v).strip()
    try:
        return int(s or 0)
    except ValueError:
        return float(s)


STYLES = {101: '%m/%d/%Y', 111: '%Y/%m/%d', 112: '%Y%m%d', 108: '%H:%M:%S', 120: '%Y-%m-%d %H:%M:%S', 23: '%Y-%m-%d',
          126: '%Y-%m-%dT%H:%M:%S'}


def conv(typ, v, style=None):
    """CAST/CONVERT(typ, v, style) on SQLite storage values."""
    if v is None:
        return None
    m = re.match(r"\s*(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+))?\s*\))?", typ)
    base = m.group(1).lower()
    try:
        if base in INTS or base == 'bit':
            return int(to_num(v)) if base != 'bit' else int(bool(to_num(v)))
        if base in NUMS:
            sc = 4 if 'money' in base else int(m.group(3) or 0) if base in ('decimal', 'numeric') else None
            n = float(to_num(v))
            return n if sc is None else round(n, sc) if sc else int(round(n))
        if base in DATES:
            d = parse_dt(v)
            if d is None:
                raise SqlError('Conversion failed when converting date and/or time from character string.', 241)
            return fmt_dt(d, base == 'date')
        if base in STRS:
            d = parse_dt(v) if style is not None and isinstance(v, str) else None
            s = (fmt_dt(d) if style in (21, 121) else d.strftime(STYLES.get(style, '%Y-%m-%d %H:%M:%S'))) if d else num_str(v)
            n = m.group(2)
            return s[:int(n)] if n and n.isdigit() else s if n or base in ('text', 'ntext', 'xml') else s[:30]
    except (ValueError, OverflowError):
        raise SqlError("Conversion failed when converting the value '%s' to data type %s." % (v, base), 245)
    return v


# ----------------------------------------------------------------------------- functions for SQLite
PART = {a: k for k, v in {'y': 'year yy yyyy', 'm': 'month mm m', 'd': 'day dd d', 'h': 'hour hh', 'mi': 'minute mi n',
                          's': 'second ss s', 'ms': 'millisecond ms'}.items() for a in v.split()}
SECS = {'d': 86400, 'h': 3600, 'mi': 60, 's': 1, 'ms': .001}


def f_dateadd(p, n, d):
    p, d, n = PART[p.lower()], parse_dt(d), int(n)
    if p in ('y', 'm'):
        y, mo = divmod(d.year * 12 + d.month - 1 + n * (12 if p == 'y' else 1), 12)
        return fmt_dt(d.replace(year=y, month=mo + 1, day=min(d.day, calendar.monthrange(y, mo + 1)[1])))
    return fmt_dt(d + dt.timedelta(seconds=n * SECS[p]))


def f_datediff(p, a, b):  # counts boundaries crossed, as SQL Server does
    p, a, b = PART[p.lower()], parse_dt(a), parse_dt(b)
    if p in ('y', 'm'):
        return (b.year - a.year) * (12 if p == 'm' else 1) + (b.month - a.month if p == 'm' else 0)
    f = lambda x: (x - dt.datetime(1900, 1, 1)).total_seconds() // SECS[p]
    return int(f(b) - f(a))


def nulls(f):
    return lambda *a: None if any(x is None for x in a) else f(*a)


FUNCS = {
    'getdate': lambda: fmt_dt(dt.datetime.now()),
    'newid': lambda: str(uuid.uuid4()).upper(),
    'tsql_convert': lambda t, v, s=None: conv(t, v, s),
    'tsql_dt': lambda v, kind: conv(kind, v),
    'tsql_xmlesc': lambda v: '' if v is None else num_str(v).replace('&', '&amp;').replace('<', '&lt;')
    .replace('>', '&gt;').replace('\r', '&#x0D;'),
    'tsql_len': nulls(lambda s: len(num_str(s).rstrip(' '))),
    'tsql_left': nulls(lambda s, n: num_str(s)[:max(int(n), 0)]),
    'tsql_right': nulls(lambda s, n: num_str(s)[len(num_str(s)) - int(n):] if int(n) > 0 else ''),
    'tsql_concat': lambda *a: ''.join(num_str(x) for x in a if x is not None),
    'charindex': lambda f, s, st=1: None if f is None or s is None else
    num_str(s).lower().find(num_str(f).lower(), max(int(st), 1) - 1) + 1,
    'stuff': nulls(lambda s, st, n, r: (lambda s, st, n: None if not 0 < st <= len(s) else
                                        s[:st - 1] + num_str(r) + s[st - 1 + n:])(num_str(s), int(st), int(n))),
    'isnumeric': lambda v: int(isinstance(v, (int, float)) or bool(re.fullmatch(r'\s*[-+]?(\d+\.?\d*|\.\d+)\s*', v or ''))),
    'year': nulls(lambda d: parse_dt(d).year),
    'month': nulls(lambda d: parse_dt(d).month),
    'day': nulls(lambda d: parse_dt(d).day),
    'dateadd': nulls(f_dateadd),
    'datediff': nulls(f_datediff),
    'datepart': nulls(lambda p, d: getattr(parse_dt(d), {'y': 'year', 'm': 'month', 'd': 'day', 'h': 'hour',
                                                         'mi': 'minute', 's': 'second'}[PART[p.lower()]])),
}


def nocase(a, b):  # SQL Server's default collation: case-insensitive, trailing spaces ignored
    a, b = a.rstrip(' ').casefold(), b.rstrip(' ').casefold()
    return (a > b) - (a < b)


class Tag:
    """A value read from a declared column (via a sqlite3 converter): declared base type + raw bytes."""
    __slots__ = ('t', 'b')

    def __init__(self, t, b):
        self.t, self.b = t, b


for _n in INTS | NUMS | DATES | STRS | BINS | {'bit'}:
    sqlite3.register_converter(_n, lambda b, _n=_n: Tag(_n, b))


def unwrap(v):
    if not isinstance(v, Tag):
        return v
    if v.t in BINS:
        return v.b
    if v.t not in STRS and v.t not in DATES and v.b.strip():
        try:
            return to_num(v.b.decode('latin-1'))
        except ValueError:
            pass
    return v.b.decode('utf-8', 'replace')


def decl_type(decl):
    m = re.match(r"\s*(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+))?)?", decl or '')
    base = m.group(1).lower() if m else ''
    if base in ('decimal', 'numeric'):
        return ('dec', min(int(m.group(2) or 18), 38), int(m.group(3) or 0))
    return ('int', 8 if base == 'bigint' else 4) if base in INTS else ('bit',) if base == 'bit' else \
        ('money',) if 'money' in base else ('float',) if base in ('float', 'real') else ('dt',) if base in DATES \
        else ('str',) if base in STRS else ('bin',) if base in BINS else None


def to_out(typ, v):
    """SQLite value -> Python value of SQL Server type typ; raises if it does not fit."""
    k = typ[0]
    if v is None or k == 'str':
        return v if v is None else num_str(v)
    if k == 'int':
        n = to_num(v)
        if isinstance(n, float) and not n.is_integer():
            raise ValueError(v)
        return int(n)
    if k == 'bit':
        s = num_str(v).strip().lower()
        return s == 'true' if s in ('true', 'false') else bool(to_num(v))
    if k in ('money', 'dec'):
        sc = 4 if k == 'money' else typ[2]
        d = D(repr(v) if isinstance(v, float) else num_str(to_num(v))).quantize(D(1).scaleb(-sc), decimal.ROUND_HALF_UP)
        if abs(d) >= D(10) ** (15 if k == 'money' else typ[1] - sc):
            raise ValueError(v)
        return d
    if k == 'float':
        return float(to_num(v))
    if k == 'bin':
        return v if isinstance(v, bytes) else num_str(v).encode()
    d = parse_dt(v)
    if d is None:
        raise ValueError(v)
    return d


def infer(vals):
    nn = [v for v in vals if v is not None]
    if nn and all(isinstance(v, int) for v in nn):
        return ('int', 4)
    if nn and all(isinstance(v, float) and math.isfinite(v) or isinstance(v, int) for v in nn):
        places = max(-min(D(repr(v)).as_tuple().exponent, 0) for v in nn)  # SQL Server computes numeric, not float
        return ('dec', 38, 4 if places <= 4 else min(places, 10))
    if nn and all(isinstance(v, str) and re.fullmatch(r'\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}', v) for v in nn):
        return ('dt',)  # computed datetimes (GETDATE(), DATEADD, CAST) are in the one text form
    return ('bin',) if nn and all(isinstance(v, bytes) for v in nn) else ('float',) if nn and all(
        isinstance(v, (int, float)) for v in nn) else ('str',)


# ----------------------------------------------------------------------------- tokens
TOKRE = re.compile(r"""(?P<ws>\s+)|(?P<com>--[^\n]*|/\*.*?(?:\*/|\Z))|(?P<str>[Nn]?'(?:[^']|'')*')
 |(?P<qid>\[(?:[^\]]|\]\])*\]|"(?:[^"]|"")*")|(?P<num>0[xX][0-9A-Fa-f]*|(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)
 |(?P<var>@@?[\w$#]+)|(?P<id>[\w#$]+)|(?P<op><>|!=|<=|>=|!<|!>|\|\||\S)""", re.S | re.X)


class T:
    """Token: k = id | str | num | var | par | op, v = text (unquoted/unescaped), q = quoted identifier."""
    __slots__ = ('k', 'v', 'q')

    def __init__(self, k, v, q=False):
        self.k, self.v, self.q = k, v, q

    @property
    def u(self):  # keyword view: upper-cased unquoted identifier, else ''
        return self.v.upper() if self.k == 'id' and not self.q else ''

    def sql(self):
        if self.k == 'str':
            return "'" + self.v.replace("'", "''") + "'"
        if self.k == 'id' and (self.q or not re.fullmatch(r'[^\W\d]\w*', self.v)):
            return '"' + self.v.replace('"', '""') + '"'
        return ':' + self.v if self.k == 'par' else self.v


def tokenize(text):
    out = []
    for m in TOKRE.finditer(text):
        k, v = m.lastgroup, m.group()
        if k == 'str':
            out.append(T('str', v[v.index("'") + 1:-1].replace("''", "'")))
        elif k == 'qid':
            out.append(T('id', v[1:-1].replace(']]', ']') if v[0] == '[' else v[1:-1].replace('""', '"'), True))
        elif k == 'num' and v[:2].lower() == '0x':
            out.append(T('num', "X'%s'" % v[2:].rjust(len(v) - len(v) % 2, '0')))
        elif k not in ('ws', 'com'):
            out.append(T(k, v))
    return out


def ident(v):
    return T('id', v)


def op(v):
    return T('op', v)


def is_(t, v):
    return t.k == 'op' and t.v == v


def text(toks):
    return ' '.join(t.sql() for t in toks)


def close_of(toks, i):
    d = 0
    for j in range(i, len(toks)):
        d += is_(toks[j], '(') - is_(toks[j], ')')
        if d == 0:
            return j
    raise SqlError("Incorrect syntax near '('.", 102)


def open_of(toks, j):
    d = 0
    for i in range(j, -1, -1):
        d += is_(toks[i], ')') - is_(toks[i], '(')
        if d == 0:
            return i
    return -1


def depth0(toks, start=0):
    d = 0
    for i in range(start, len(toks)):
        d += is_(toks[i], '(') - is_(toks[i], ')')
        if d == 0 and not (toks[i].k == 'op' and toks[i].v in ('(', ')')):
            yield i, toks[i]


def find0(toks, words, start=0):
    return next((i for i, t in depth0(toks, start) if t.u in words), None)


def split_commas(toks):
    parts, last = [], 0
    for i, t in depth0(toks):
        if is_(t, ','):
            parts, last = parts + [toks[last:i]], i + 1
    return parts + [toks[last:]]


def joined(parts, sep):
    return [t for i, p in enumerate(parts) for t in (sep if i else []) + p]


def typestr(toks):
    return ''.join(t.v for t in toks).lower()


# ----------------------------------------------------------------------------- statements
STARTS = {'SELECT', 'INSERT', 'UPDATE', 'DELETE', 'DECLARE', 'SET', 'CREATE', 'DROP', 'ALTER', 'TRUNCATE', 'PRINT',
          'EXEC', 'EXECUTE', 'IF', 'ELSE', 'BEGIN', 'END', 'COMMIT', 'ROLLBACK', 'GO', 'USE', 'WITH', 'RETURN'}


def new_stmt(cur, seen, u, toks, i):
    """Does keyword u (at depth 0) start a new statement after the tokens cur?"""
    first, prev = cur[0].u, cur[-1]
    if first == 'IF' or u not in ('SELECT', 'INSERT', 'UPDATE', 'DELETE', 'SET', 'WITH', 'DROP', 'EXEC', 'EXECUTE'):
        return True
    if u in ('DROP', 'EXEC', 'EXECUTE'):
        return first not in ('ALTER', 'INSERT')
    if first == 'WITH' and not seen & {'SELECT', 'INSERT', 'UPDATE', 'DELETE'}:
        return False
    if u == 'SELECT':
        return not (prev.u in ('UNION', 'ALL', 'EXCEPT', 'INTERSECT', 'AS', 'FOR') or is_(prev, '(')
                    or 'INSERT' in seen | {first} and not seen & {'SELECT', 'VALUES'})
    if u == 'SET':
        return not (first == 'UPDATE' and 'SET' not in seen) and prev.u not in ('DELETE', 'UPDATE')
    if u == 'WITH':  # a CTE, not a table hint or WITH TIES
        return i + 2 < len(toks) and toks[i + 1].k == 'id' and (toks[i + 2].u == 'AS' or is_(toks[i + 2], '('))
    return prev.u not in ('ON', 'FOR', 'AFTER', 'OF')


def split_statements(toks):
    """Statements split at ';', GO and statement keywords; BEGIN (block), END and ELSE are their own."""
    out, cur, seen, depth, case, body = [], [], set(), 0, 0, False
    for i, t in enumerate(toks):
        u = t.u
        if body:  # CREATE PROCEDURE/FUNCTION/TRIGGER: everything up to GO
            if u == 'GO':
                out, cur, body = out + [cur], [], False
            else:
                cur.append(t)
            continue
        depth += is_(t, '(') - is_(t, ')')
        if u == 'END' and case:  # END of a CASE expression
            case -= 1
        elif depth == 0 and not case and (is_(t, ';') or u in STARTS and (not cur or new_stmt(cur, seen, u, toks, i))):
            out, cur, seen = out + ([cur] if cur else []), [], set()
            if is_(t, ';') or u == 'GO':
                continue
            if u in ('ELSE', 'END') or u == 'BEGIN' and not (i + 1 < len(toks) and toks[i + 1].u in ('TRAN', 'TRANSACTION')):
                out.append([t])
                continue
        case += u == 'CASE'
        cur.append(t)
        seen |= {u} if depth == 0 and u else set()
        body = cur[0].u == 'CREATE' and u in ('PROC', 'PROCEDURE', 'FUNCTION', 'TRIGGER')
    return out + ([cur] if cur else [])


def parse_units(stmts):
    """Statements -> nodes ('stmt', toks) | ('block', nodes) | ('if', cond, then, else)."""
    def unit(i):
        s = stmts[i]
        if s[0].u == 'BEGIN' and len(s) == 1:
            body, i = [], i + 1
            while i < len(stmts) and not (stmts[i][0].u == 'END' and len(stmts[i]) == 1):
                n, i = unit(i)
                body.append(n)
            return ('block', body), i + 1
        if s[0].u != 'IF':
            return ('stmt', s), i + 1
        if i + 1 >= len(stmts):
            raise SqlError("Incorrect syntax near the end of the batch (IF without a statement).", 102)
        then, j = unit(i + 1)
        els, j = unit(j + 1) if j < len(stmts) and stmts[j][0].u == 'ELSE' and len(stmts[j]) == 1 else (None, j)
        return ('if', s[1:], then, els), j
    nodes, i = [], 0
    while i < len(stmts):
        n, i = unit(i)
        nodes.append(n)
    return nodes


def from_items(ft):
    """FROM clause -> [{'join': [...], 'ref': [...], 'on': [...] or None, 'alias': str or None}]."""
    items, state, d = [{'join': [], 'ref': [], 'on': None}], 'ref', 0
    for t in ft:
        if d == 0 and (t.u in ('INNER', 'LEFT', 'RIGHT', 'FULL', 'CROSS', 'OUTER', 'JOIN') or is_(t, ',')):
            if state != 'join':
                items.append({'join': [], 'ref': [], 'on': None})
            items[-1]['join'].append(t)
            state = 'ref' if t.u == 'JOIN' or is_(t, ',') else 'join'
        elif d == 0 and t.u == 'ON':
            items[-1]['on'], state = [], 'on'
        else:
            d += is_(t, '(') - is_(t, ')')
            items[-1]['on' if state == 'on' else 'ref'].append(t)
    for it in items:
        r = it['ref']
        it['alias'] = r[-1].v if len(r) > 1 and r[-1].k == 'id' and not is_(r[-2], '.') else None
    return items


def strip_options(s, table):
    """Drops SQL Server storage options: CLUSTERED, WITH (...), ON [PRIMARY], TEXTIMAGE_ON x, ASC/DESC in tables."""
    out, i, drop = [], 0, {'CLUSTERED', 'NONCLUSTERED', 'ROWGUIDCOL', 'SPARSE'} | ({'ASC', 'DESC'} if table else set())
    while i < len(s):
        t, nxt = s[i], s[i + 1] if i + 1 < len(s) else T('op', '')
        if t.u == 'WITH' and is_(nxt, '('):
            i = close_of(s, i + 1)
        elif t.u in ('TEXTIMAGE_ON', 'FILESTREAM_ON') or t.u == 'ON' and nxt.u not in ('DELETE', 'UPDATE') and not (
                i + 2 < len(s) and is_(s[i + 2], '(')):
            i += 1
        elif t.u == 'NOT' and nxt.u == 'FOR':  # NOT FOR REPLICATION
            i += 2
        elif t.u not in drop:
            out.append(t)
        i += 1
    return out


RENAME = {'ISNULL': 'ifnull', 'LEN': 'tsql_len', 'SUBSTRING': 'substr', 'LEFT': 'tsql_left', 'RIGHT': 'tsql_right',
          'GETDATE': 'getdate', 'SYSDATETIME': 'getdate', 'COUNT_BIG': 'count', 'STRING_AGG': 'group_concat',
          'CONCAT': 'tsql_concat', 'NCHAR': 'char', 'SCOPE_IDENTITY': 'last_insert_rowid', 'CEILING': 'ceil'}
STRF = {'LTRIM', 'RTRIM', 'TRIM', 'SUBSTR', 'TSQL_LEFT', 'TSQL_RIGHT', 'REPLACE', 'UPPER', 'LOWER', 'CHAR', 'STUFF',
        'TSQL_XMLESC', 'GROUP_CONCAT', 'TSQL_CONCAT', 'NEWID'}
HINTS = {'NOLOCK', 'READUNCOMMITTED', 'ROWLOCK', 'UPDLOCK', 'HOLDLOCK', 'READPAST', 'TABLOCK', 'TABLOCKX', 'XLOCK'}
ERRS = [(r'no such table: (\S+)', 208, "Invalid object name '{0}'."),
        (r'no such column: (?:\S+\.)?(\S+)', 207, "Invalid column name '{0}'."),
        (r'UNIQUE constraint failed: (\w+)', 2627,
         "Violation of PRIMARY KEY constraint 'PK_{0}'. Cannot insert duplicate key in object 'dbo.{0}'."),
        (r'NOT NULL constraint failed: (\w+)\.(\w+)', 515,
         "Cannot insert the value NULL into column '{1}', table '{0}'; column does not allow nulls. INSERT fails."),
        (r'binding parameter :(\w+)', 137, 'Must declare the scalar variable "@{0}".'),
        (r'(locked|busy)', 1222, 'Lock request time out period exceeded.'),
        (r'near "([^"]*)": syntax error', 102, "Incorrect syntax near '{0}'. ({m})"),
        (r'incomplete input()', 102, 'Incorrect syntax near the end of the statement.')]
CTYPES, LOCK = {}, threading.Lock()  # CTYPES: (path, schema version) -> {column name (lower): declared type}


class Session:
    """One TDS connection: its SQLite connection, transaction level and batch variables."""
    verbose = False

    def __init__(self, path):
        self.path, self.trancount, self.fn_error, self.types, self.ver, self.vars, self.vtypes = path, 0, None, {}, 0, {}, {}
        self.db = sqlite3.connect(path, timeout=30, isolation_level=None, check_same_thread=False,
                                  detect_types=sqlite3.PARSE_DECLTYPES)
        self.db.create_collation('NOCASE', nocase)
        for name, f in FUNCS.items():
            self.db.create_function(name, -1, self.guard(f))

    def guard(self, f):  # keeps a function's error so that the client sees its message
        def g(*a):
            try:
                return f(*a)
            except Exception as e:
                self.fn_error = e if isinstance(e, SqlError) else SqlError('%s (stand-in function)' % e)
                raise
        return g

    def close(self):
        self.rollback()
        self.db.close()

    def begin(self):
        if self.trancount == 0:
            self.exec('BEGIN IMMEDIATE')
        self.trancount += 1

    def commit(self, all_levels=False):
        if self.trancount == 0:
            raise SqlError('The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.', 3902)
        self.trancount = 0 if all_levels else self.trancount - 1
        if self.trancount == 0 and self.db.in_transaction:
            self.exec('COMMIT')

    def rollback(self):
        self.trancount = 0
        if self.db.in_transaction:
            self.exec('ROLLBACK')

    # -- running
    def run(self, sql, params=None):
        """Runs a T-SQL batch; yields ('rows', [(name, type)], rows) | ('count', n, verb) | ('tx', begin|commit|rollback)."""
        self.vars, self.vtypes = dict(params or {}), {}
        self.refresh_types()
        yield from self.nodes(parse_units(split_statements(tokenize(sql))))

    def run_script(self, path):
        raw = open(path, 'rb').read()
        try:
            for _ in self.run(raw.decode('utf-16' if raw[:2] in (b'\xff\xfe', b'\xfe\xff') else 'utf-8-sig')):
                pass
        except SqlError as e:
            raise SqlError('%s: %s' % (path, e), e.number)

    def nodes(self, nodes):
        for n in nodes:
            if n[0] == 'if':
                c = self.scalar(tokenize('CASE WHEN') + self.prep(n[1]) + tokenize('THEN 1 ELSE 0 END'))
                n = n[2] if c else n[3]
            if n and n[0] == 'stmt':
                yield from self.stmt(self.prep(n[1]))
            elif n:
                yield from self.nodes(n[1] if n[0] == 'block' else [n])

    def stmt(self, s):
        u = s[0].u
        if u in ('BEGIN', 'COMMIT', 'ROLLBACK'):
            was = self.trancount
            self.begin() if u == 'BEGIN' else self.commit() if u == 'COMMIT' else self.rollback()
            if (was == 0) != (self.trancount == 0):
                yield ('tx', 'begin' if u == 'BEGIN' else u.lower())
        elif u in ('CREATE', 'ALTER', 'DROP'):
            for q in self.ddl(s):
                self.exec(q)
            self.refresh_types()
        elif u == 'DECLARE':
            self.declare(s)
        elif u == 'SET' and len(s) > 2 and s[1].k == 'par':
            k = 3 + (s[2].k == 'op' and s[2].v in '+-*/' and len(s) > 3 and is_(s[3], '='))
            if not is_(s[k - 1], '='):
                raise SqlError("Incorrect syntax near '%s'." % s[2].v, 102)
            self.setvar(s[1].v, self.scalar(s[k:] if k == 3 else [s[1], s[2], op('(')] + s[k:] + [op(')')]))
        elif u in ('EXEC', 'EXECUTE') and 'extendedproperty' not in text(s[:4]).lower():
            raise SqlError("Could not find stored procedure '%s'." % (s[1].v if len(s) > 1 else ''), 2812)
        elif u not in ('SET', 'EXEC', 'EXECUTE', 'GO', 'PRINT', 'USE', 'ELSE', 'END', 'RETURN'):
            if u == 'TRUNCATE':
                s, u = [ident('DELETE'), ident('FROM')] + s[2:], 'DELETE'
            cur = self.exec(self.rewrite(s))
            if cur.description is not None:
                yield ('rows',) + self.shape(cur.description, cur.fetchall())
            elif u in ('INSERT', 'UPDATE', 'DELETE', 'WITH'):
                yield ('count', cur.rowcount, 'UPDATE' if u == 'WITH' else u)

    def exec(self, sql):
        if self.verbose:
            log('sql: ' + sql)
        try:
            return self.db.execute(sql, self.vars)
        except sqlite3.Error as e:
            m = str(e)
            log('error: %s | %s' % (m, sql))
            if 'user-defined function raised' in m and self.fn_error:
                raise self.fn_error
            for rx, num, msg in ERRS:
                g = re.search(rx, m)
                if g:
                    raise SqlError(msg.format(*g.groups(), m=m), num)
            raise SqlError('%s (stand-in SQLite)' % m)

    def scalar(self, expr):
        row = self.exec(self.rewrite([ident('SELECT')] + expr)).fetchone() if expr else None
        return unwrap(row[0]) if row else None

    def setvar(self, name, v):
        if name not in self.vars:
            raise SqlError('Must declare the scalar variable "@%s".' % name, 137)
        self.vars[name] = conv(self.vtypes[name], v) if name in self.vtypes else v

    def declare(self, s):
        for p in split_commas(s[1:]):
            if not p or p[0].k != 'par':
                raise SqlError("Incorrect syntax near 'DECLARE'.", 102)
            eq = next((j for j, t in depth0(p) if is_(t, '=')), None)
            typ = typestr(p[1 + (len(p) > 1 and p[1].u == 'AS'):eq])
            if typ.startswith(('table', 'cursor')):
                raise SqlError('A %s variable is not supported by the SQL Server stand-in.' % typ, 50000)
            self.vars[p[0].v], self.vtypes[p[0].v] = None, typ
            if eq is not None:
                self.setvar(p[0].v, self.scalar(p[eq + 1:]))

    # -- result types
    def refresh_types(self):
        v = self.db.execute('PRAGMA schema_version').fetchone()[0]
        if v != self.ver:
            key = (self.path, v)
            if key not in CTYPES:
                CTYPES[key] = {}
                for (t,) in self.db.execute("SELECT name FROM sqlite_master WHERE type = 'table'").fetchall():
                    for row in self.db.execute('PRAGMA table_info("%s")' % unwrap(t).replace('"', '""')):
                        CTYPES[key].setdefault(unwrap(row[1]).lower(), unwrap(row[2]))
            self.types, self.ver = CTYPES[key], v

    def lookup(self, name):  # declared type of a column name, also behind an alias prefix: AtsbMoney, tptsbPlanCode
        n = name.lower()
        return next((self.types[c] for c, ok in ((n, 1), (n[1:], name[:1].isupper()), (n[2:], name[:2].isalpha()))
                     if ok and c in self.types), None)

    def shape(self, desc, rows):
        data, cols = [list(r) for r in rows], []
        for j, d in enumerate(desc):
            tag = next((r[j].t for r in data if isinstance(r[j], Tag)), None)
            decl, raw = self.lookup(d[0]), [unwrap(r[j]) for r in data]
            decl = tag if tag and (decl or '').split('(')[0].strip().lower() != tag else decl
            typ = decl_type(decl)
            if not tag and typ and typ[0] not in ('str', 'dt') and any(isinstance(v, str) for v in raw):
                typ = None  # an expression named like a column but holding text
            try:
                out = [to_out(typ, v) for v in raw] if typ else None
            except (ValueError, TypeError, ArithmeticError):
                out = None
            if out is None:
                typ = infer(raw)
                out = [to_out(typ, v) for v in raw]
            if typ == ('int', 4) and any(v is not None and not -2 ** 31 <= v < 2 ** 31 for v in out):
                typ = ('int', 8)
            for r, v in zip(data, out):
                r[j] = v
            name = d[0]  # SQL Server leaves expressions without an alias unnamed; SQLite names them by their text
            cols.append(('' if ' ' in name or "'" in name or name[:1] in ':-' or name[:1].isdigit() else name, typ))
        return cols, data

    # -- rewriting
    def prep(self, s):
        """dbo. and db.. prefixes, @v -> :v, @@globals, table hints, COLLATE names."""
        out, i, glob = [], 0, {'@@IDENTITY': 'last_insert_rowid()', '@@ROWCOUNT': 'changes()', '@@ERROR': '0',
                               '@@TRANCOUNT': str(self.trancount), '@@SPID': '51'}
        while i < len(s):
            t, nxt = s[i], s[i + 1] if i + 1 < len(s) else T('op', '')
            if t.k == 'id' and is_(nxt, '.') and i + 2 < len(s) and (t.v.upper() == 'DBO' or is_(s[i + 2], '.')):
                i += 1 + is_(s[i + 2], '.')  # dbo.x, db..x
            elif t.k == 'id' and is_(nxt, '.') and i + 3 < len(s) and s[i + 2].v.upper() == 'DBO' and is_(s[i + 3], '.'):
                i += 3  # db.dbo.x
            elif t.k == 'var':
                out += tokenize(glob.get(t.v.upper(), 'NULL')) if t.v[1] == '@' else [T('par', t.v[1:].lower())]
            elif t.u == 'WITH' and is_(nxt, '(') and i + 2 < len(s) and s[i + 2].u in HINTS:
                i = close_of(s, i + 1)
            elif is_(t, '(') and nxt.u in HINTS:
                i = close_of(s, i)
            elif t.u == 'COLLATE' and nxt.k == 'id':
                out += [t, ident('BINARY' if '_CS' in nxt.v.upper() else 'NOCASE')]
                i += 1
            else:
                out.append(t)
            i += 1
        return out

    def rewrite(self, s):
        s = self.top(self.collate(self.plus(self.funcs(self.forxml(list(s))))))
        u = s[0].u
        if u == 'UPDATE':
            s = self.fix_update(s)
        elif u == 'DELETE':
            s = self.fix_delete(s)
        elif u == 'INSERT' and len(s) > 1 and s[1].u != 'INTO':
            s = s[:1] + [ident('INTO')] + s[1:]
        return text(s)

    def forxml(self, s):
        """(SELECT x FROM ... ORDER BY ... FOR XML PATH('')) -> (SELECT group_concat(..) FROM (SELECT x AS __x ...))."""
        k = next((i for i in range(len(s) - 3) if s[i].u == 'FOR' and s[i + 1].u == 'XML'), None)
        if k is None:
            return s
        if s[k + 2].u != 'PATH':
            raise SqlError('Only FOR XML PATH is supported by the SQL Server stand-in.', 50000)
        o = open_of(s[:k] + [op(')')], k)
        c = close_of(s, o) if o >= 0 else len(s)
        row = s[k + 4].v if is_(s[k + 3], '(') and s[k + 4].k == 'str' else 'row'
        value = c + 3 < len(s) and is_(s[c + 1], '.') and s[c + 2].u == 'VALUE'  # (...FOR XML PATH(''), TYPE).value()
        tail = s[close_of(s, c + 3) + 1:] if value else s[c + 1:] if o >= 0 else []
        inner = s[o + 1:k]
        j, f, parts = 1 + (inner[1].u in ('DISTINCT', 'ALL')), find0(inner, {'FROM'}), []
        for it in split_commas(inner[j:f]):
            tag = it[-1].v if len(it) > 2 and it[-2].u == 'AS' else \
                it[-1].v if len(it) in (1, 3) and it[-1].k == 'id' and (len(it) == 1 or is_(it[1], '.')) else None
            it = it[:-2] if len(it) > 2 and it[-2].u == 'AS' else it
            e = [ident('ifnull'), op('(')] + it + [op(','), T('str', ''), op(')')] if value else \
                [ident('tsql_xmlesc'), op('(')] + it + [op(')')]
            parts.append([T('str', '<%s>' % tag), op('||')] + e + [op('||'), T('str', '</%s>' % tag)]
                         if tag and tag not in ('text()', '*', 'data()') else e)
        x = joined(parts, [op('||')])
        x = [T('str', '<%s>' % row), op('||')] + x + [op('||'), T('str', '</%s>' % row)] if row else x
        new = tokenize("SELECT group_concat(__x, '') FROM (") + inner[:j] + x + [ident('AS'), ident('__x')] \
            + (inner[f:] if f is not None else []) + [op(')')]
        return self.forxml(s[:o + 1] + new + ([op(')')] + tail if o >= 0 else []))

    def funcs(self, s):
        i = 0
        while i < len(s):
            u = s[i].u
            if u == 'CURRENT_TIMESTAMP':
                s[i:i + 1] = tokenize('getdate()')
            elif u and i + 2 < len(s) and is_(s[i + 1], '('):
                if u in RENAME:
                    s[i] = ident(RENAME[u])
                elif u in ('CONVERT', 'CAST', 'TRY_CONVERT', 'TRY_CAST'):  # -> tsql_convert('type', x[, style])
                    c = close_of(s, i + 1)
                    if 'CAST' in u:
                        a = max((j for j, x in depth0(s[i + 2:c]) if x.u == 'AS'), default=0)
                        args = [s[i + 3 + a:c], s[i + 2:i + 2 + a]]
                    else:
                        args = split_commas(s[i + 2:c])
                    s[i:c + 1] = [ident('tsql_convert'), op('('), T('str', typestr(args[0])), op(',')] \
                        + joined(args[1:], [op(',')]) + [op(')')]
                elif u in ('DATEADD', 'DATEDIFF', 'DATEPART') and s[i + 2].k == 'id':
                    s[i + 2] = T('str', s[i + 2].v)
                elif u == 'OBJECT_ID' and s[i + 2].k == 'str':
                    name = re.sub(r'^(.*\.)?\[?([^\].]*)\]?$', r'\2', s[i + 2].v)
                    s[i:close_of(s, i + 1) + 1] = [op('(')] + tokenize(
                        'SELECT rowid FROM sqlite_master WHERE name = ') + [T('str', name)] + tokenize('COLLATE NOCASE)')
            i += 1
        return s

    def plus(self, s):
        """'+' next to a string (literal, string function or CAST, string column or parameter) is concatenation."""
        for i in range(1, len(s) - 1):
            if is_(s[i], '+') and (s[i - 1].k != 'op' or is_(s[i - 1], ')')) and (
                    self.stry(s, open_of(s, i - 1) if is_(s[i - 1], ')') else i - 1) or self.stry(s, i + 1)):
                s[i] = op('||')
        return s

    def stry(self, s, j):  # is the operand starting at s[j] a string?
        t = s[j] if j >= 0 else T('op', '')
        if t.k == 'id' and j + 1 < len(s) and is_(s[j + 1], '('):
            f = t.v.upper()
            return f in STRF or f == 'TSQL_CONVERT' and s[j + 2].v.split('(')[0] in STRS or \
                f in ('IFNULL', 'COALESCE') and self.stry(s, j + 2)
        if is_(t, '('):
            if j > 0 and s[j - 1].k == 'id' and s[j - 1].u not in ('IN', 'AND', 'OR', 'THEN', 'ELSE', 'WHEN', 'SELECT'):
                return self.stry(s, j - 1)
            return any(x.k == 'str' or is_(x, '||') for _, x in depth0(s[j + 1:close_of(s, j)]))
        while t.k == 'id' and j + 2 < len(s) and is_(s[j + 1], '.') and s[j + 2].k == 'id':
            j += 2
            t = s[j]
        return t.k == 'str' or t.k == 'par' and isinstance(self.vars.get(t.v), str) or \
            t.k == 'id' and decl_type(self.lookup(t.v)) == ('str',)

    def collate(self, s):
        """String literals/parameters compared with = < > ... compare case-insensitively, as in SQL Server."""
        out, cmp = [], lambda t: t.k == 'op' and t.v in ('=', '<>', '!=', '<', '>', '<=', '>=')
        for i, t in enumerate(s):
            out.append(t)
            if (t.k == 'str' or t.k == 'par' and isinstance(self.vars.get(t.v), str)) and (
                    i > 0 and cmp(s[i - 1]) or i + 1 < len(s) and cmp(s[i + 1])):
                out += [ident('COLLATE'), ident('NOCASE')]
        return out

    def top(self, s):
        """TOP n / TOP (n) [PERCENT] -> LIMIT n at the end of that SELECT; OFFSET/FETCH -> LIMIT/OFFSET."""
        i = 0
        while i < len(s):
            j = i + 1 + (i + 1 < len(s) and s[i + 1].u in ('DISTINCT', 'ALL'))
            if s[i].u == 'SELECT' and j + 1 < len(s) and s[j].u == 'TOP':
                k = close_of(s, j + 1) + 1 if is_(s[j + 1], '(') else j + 2
                n, pct = s[j + 1:k], k < len(s) and s[k].u == 'PERCENT'
                k += pct + 2 * (k + pct + 1 < len(s) and s[k + pct].u == 'WITH' and s[k + pct + 1].u == 'TIES')
                del s[j:k]
                e = next((x for x in range(i, len(s)) if is_(s[x], ')') and open_of(s[i:x + 1], x - i) < 0), len(s))
                s[e:e] = [] if pct else [ident('LIMIT')] + n
            r = find0(s, {'ROWS', 'ROW'}, i + 1) if s[i].u == 'OFFSET' else None
            if r is not None:
                x, k, y = s[i + 1:r], r + 1, [T('num', '-1')]
                if k < len(s) and s[k].u == 'FETCH':
                    r2 = find0(s, {'ROWS', 'ROW'}, k + 2)
                    y, k = s[k + 2:r2], r2 + 1 + (r2 + 1 < len(s) and s[r2 + 1].u == 'ONLY')
                s[i:k] = [ident('LIMIT')] + y + [ident('OFFSET')] + x
            i += 1
        return s

    def fix_update(self, s):
        """UPDATE A SET ... FROM t A [JOIN u ON c] WHERE w -> UPDATE t AS A SET ... [FROM u] WHERE (c) AND (w)."""
        st = find0(s, {'SET'})
        if st is None:
            return s
        fr, wh = find0(s, {'FROM'}, st), find0(s, {'WHERE'}, st)
        end = next(x for x in (fr, wh, len(s)) if x is not None)
        sets = joined([p[2:] if len(p) > 3 and is_(p[1], '.') and is_(p[3], '=') else p  # SET A.x = -> SET x =
                       for p in split_commas(s[st + 1:end])], [op(',')])
        items = from_items(s[fr + 1:wh or len(s)]) if fr else []
        tn = s[st - 1].v.upper()
        idx = next((k for k, it in enumerate(items) if (it['alias'] or '').upper() == tn), None)
        idx = idx if idx is not None else next((k for k, it in enumerate(items) if it['ref'][0].v.upper() == tn), None)
        if idx is None:
            return s[:st + 1] + sets + s[end:]
        it = items.pop(idx)
        conds = [it['on']] if it['on'] else []
        if idx == 0 and items:
            conds += [items[0]['on']] if items[0]['on'] else []
            items[0]['join'], items[0]['on'] = [], None
        out = [ident('UPDATE'), it['ref'][0]] + ([ident('AS'), ident(it['alias'])] if it['alias'] else []) + [ident('SET')]
        out += sets + ([ident('FROM')] + [t for x in items for t in x['join'] + x['ref'] + (
            [ident('ON')] + x['on'] if x['on'] else [])] if items else [])
        conds += [s[wh + 1:]] if wh else []
        return out + ([ident('WHERE')] + joined([[op('(')] + c + [op(')')] for c in conds], [ident('AND')]) if conds else [])

    def fix_delete(self, s):
        """DELETE A FROM t A WHERE ... -> DELETE FROM t AS A WHERE ...; with joins: WHERE rowid IN (SELECT ...)."""
        i = 2 if len(s) > 1 and s[1].u == 'FROM' else 1
        fr, wh = find0(s, {'FROM'}, i), find0(s, {'WHERE'}, i)
        if fr is None:
            return [ident('DELETE'), ident('FROM')] + s[i:]
        items = from_items(s[fr + 1:wh or len(s)])
        it = next((it for it in items if (it['alias'] or it['ref'][0].v).upper() == s[i].v.upper()), items[0])
        if len(items) == 1:
            return [ident('DELETE'), ident('FROM'), it['ref'][0]] + ([ident('AS'), ident(it['alias'])] if it['alias'] else
                                                                      []) + (s[wh:] if wh else [])
        return tokenize('DELETE FROM') + [it['ref'][0]] + tokenize('WHERE rowid IN (SELECT') + [
            ident(it['alias'] or it['ref'][0].v), op('.'), ident('rowid'), ident('FROM')] + s[fr + 1:] + [op(')')]

    # -- schema statements
    def coldef(self, d):
        """T-SQL column definition -> (SQLite text, base type, identity?); keeps the declared type name."""
        j = close_of(d, 2) + 1 if len(d) > 2 and is_(d[2], '(') else 2
        typ = re.sub(r'\(\s*max\s*\)', '', typestr(d[1:j]))
        base, rest, k, idn = typ.split('(')[0], [], j, False
        while k < len(d):
            t = d[k]
            if t.u == 'IDENTITY':
                idn, k = True, close_of(d, k + 1) + 1 if k + 1 < len(d) and is_(d[k + 1], '(') else k + 1
            elif t.u == 'COLLATE':
                k += 2
            elif t.u == 'DEFAULT' and k + 2 < len(d) and d[k + 1].k == 'id' and is_(d[k + 2], '('):  # DEFAULT f()
                c = close_of(d, k + 2)
                rest, k = rest + [t, op('(')] + d[k + 1:c + 1] + [op(')')], c + 1
            else:
                rest, k = rest + [t], k + 1
        rest += tokenize('COLLATE NOCASE') if base in STRS else []
        return '%s %s %s' % (d[0].sql(), typ, text(self.funcs(rest))), base, idn

    def ddl(self, s):
        k = 1 + (len(s) > 1 and s[1].u == 'UNIQUE')
        k += k < len(s) and s[k].u in ('CLUSTERED', 'NONCLUSTERED')
        w = s[k].u if k < len(s) else ''
        if s[0].u == 'DROP':
            return [text(s)]
        if s[0].u == 'CREATE' and w == 'VIEW':
            return ['CREATE VIEW %s AS %s' % (s[k + 1].sql(), self.rewrite(s[find0(s, {'AS'}) + 1:]))]
        s = strip_options(s, w == 'TABLE')
        if s[0].u == 'ALTER' and len(s) > 4 and s[3].u == 'ADD' and s[4].u not in (
                'CONSTRAINT', 'PRIMARY', 'UNIQUE', 'FOREIGN', 'CHECK', 'DEFAULT'):
            return ['ALTER TABLE %s ADD COLUMN %s' % (s[2].sql(), self.coldef(d)[0]) for d in split_commas(s[4:])]
        if s[0].u == 'ALTER' and len(s) > 3 and s[3].u == 'DROP':
            return [text(s)]
        if w == 'INDEX':
            k = 1 + (s[1].u == 'UNIQUE')
            o = next(i for i, t in enumerate(s) if is_(t, '('))
            return ['CREATE %sINDEX IF NOT EXISTS %s ON %s %s' % ('UNIQUE ' * (k == 2), ident(
                s[k + 3].v + '_' + s[k + 1].v).sql(), s[k + 3].sql(), text(s[o:close_of(s, o) + 1]))]
        if s[0].u != 'CREATE' or w != 'TABLE':
            log('ignored (not supported on SQLite): ' + text(s)[:100])
            return []
        defs, pk, idn, dts = [], None, None, []
        for d in split_commas(s[4:close_of(s, 3)]):
            if d and d[0].u in ('CONSTRAINT', 'PRIMARY', 'UNIQUE', 'FOREIGN', 'CHECK'):
                p = find0(d, {'PRIMARY'})
                pk = [t.v.lower() for t in d[p + 2:] if t.k == 'id'] if p is not None else pk
                defs.append(['con', text(d), p is not None])
            elif d:
                sql, base, isid = self.coldef(d)
                idn = d[0].v.lower() if isid else idn
                dts += [(d[0].sql(), 'date' if base == 'date' else 'datetime')] if base in DATES else []
                defs.append(['col', sql, d[0].v.lower()])
        if idn and pk in (None, [idn]):  # IDENTITY -> INTEGER PRIMARY KEY AUTOINCREMENT
            defs = [x for x in defs if not (x[0] == 'con' and x[2])]
            for x in defs:
                if x[0] == 'col' and x[2] == idn:
                    a, _, b = x[1].split(' ', 2)
                    x[1] = '%s INTEGER %s PRIMARY KEY AUTOINCREMENT' % (a, re.sub(r'(?i)\bPRIMARY\s+KEY\b', '', b))
        tn = s[2].sql()
        out = ['CREATE %sTABLE %s (\n  %s\n)' % ('TEMP ' * s[2].v.startswith('#'), tn, ',\n  '.join(x[1] for x in defs))]
        if dts:  # keep datetimes in one text form, as SQL Server keeps them in one binary form
            sets = ', '.join("%s = tsql_dt(%s, '%s')" % (c, c, k) for c, k in dts)
            when = ' OR '.join("NEW.%s IS NOT tsql_dt(NEW.%s, '%s')" % (c, c, k) for c, k in dts)
            out += ['CREATE TRIGGER %s AFTER %s ON %s FOR EACH ROW WHEN %s BEGIN UPDATE %s SET %s WHERE rowid = NEW.rowid; '
                    'END' % (ident(s[2].v + '__dt_' + ev).sql(), ev, tn, when, tn, sets) for ev in ('INSERT', 'UPDATE')]
        return out


def ensure_db(data_dir, name, scripts=()):
    """Path of database NAME's SQLite file, created from its .sql scripts when it does not exist."""
    if not re.fullmatch(r'[\w.-]+', name or ''):
        raise SqlError('Cannot open database "%s" requested by the login. The login failed.' % name, 4060)
    path = os.path.join(data_dir, name + '.sqlite3')
    with LOCK:
        if not os.path.exists(path):
            tmp = path + '.init'
            clean = lambda: [os.remove(f) for f in (tmp, tmp + '-wal', tmp + '-shm') if os.path.exists(f)]
            clean()
            s = Session(tmp)
            s.db.execute('PRAGMA journal_mode=WAL')  # readers do not wait for a writer
            try:
                for f in scripts:
                    s.run_script(f)
            except BaseException:
                s.close()
                clean()
                raise
            s.close()
            os.replace(tmp, path)
    return path
