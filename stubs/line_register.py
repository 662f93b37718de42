"""Stand-in for a line-protocol cash register (models DP500, DP50D, MP55LD, MP55, DP50).

The register is a device we don't have. LineRegister answers the text line protocol as the host
(EleCasRegCom) expects it (../shared/notes/protocol.md section 1); ecr_sim.py feeds it the bytes
received on the pseudo-terminal and writes back what it returns. Its tables live in memory, seeded
with a few records; reads answer from them and writes and deletes change them, so a write reads back.

Requests: 13 13 11 11 c1 c2 + 20 bytes (the InitECR prefix), then 0A text 0D crcHi crcLo. A bare
prefix is the connect request: it gets the init reply 0A "ECR;01;" 0D crc (init_reply; ecr_sim.py's
--init-reply gives another text). Requests with a wrong check get no answer; the host's ack
06 13 13 13 (ack) is skipped. Every copy of a repeated request gets the same answer, reply_delay
seconds after it came in, as a reply takes time on the line: a host that reads at once finds nothing
yet; replies not yet gone out when the ack comes are dropped. Check: CRC-16, polynomial 0x8001, initial value 0, over text + 0D, high byte first.

Replies (text between 0A and 0D; "r" is a reserved field whose value - "0", "00", "", ... - is
chosen so that neither check byte is ';' or LF):
  I0;n;             I0;plu;name;vat;barcode;price;price type;stand;group;r;  (first PLU >= n) or E;
                    E also for n = refused_item (ecr_sim.py's --refuse-item)
  W0;plu;name;vat;barcode;price;price type;stand;group;...   D (E: PLU not a number, or empty
                    name, VAT or price, or a price that is not a number); the price is kept as
                    an amount with two decimals
  C0;plu;           D (deleted, or there was none; the PLU's sales row goes too)
  T0;n;             T0;plu;0;0;0;0;0;0;0;r;quantity;amount;  (first PLU >= n with sales) or D
  R2;i; W2;i;name;password;      operators 1..30: R2;i;name;password;r;
  R6;i; W6;i;text;               cliche lines 1..12 (18 characters, DP50 24): R6;i;text;r;
  R5;1; W5;1;v0;...;v7;          receipt format: R5;v0;...;v7; - eight one-digit values (the
                    receipt-format screen skips the first two characters, SetBasicPar reads v7 at
                    split[8] as the PLU database size code 0/1/2; v6 is always 0 and is sent as "0"
                    or "" to keep the check clean). W5 with a value that is not one digit: E.
  R1;1; W1;1;v1;...;v10;         configuration: R1;1;v1;...;v10;r; - ten one-digit settings, in
                    order: print operator's name 0-1, open drawer at every total 0-1, require the
                    tendered amount 0-1, discounts allowed 0-1, keep PLU turnover in Z report 0-1,
                    key tone 0-1, daylight saving 0-1, connected scales 0-3, auto off 0-9, speed of
                    communication 0-4. W1 values after the tenth are ignored; fewer than ten, or a
                    value that is not a digit in its field's range: E (nothing is changed).
  R10;i;            groups 1..10: R10;i;quantity;amount;r;
  R3;i;             stands 1..7: R3;i;quantity;amount;r;
  R11;i;            operator registers 1..2: R11;i;r;operator;fiscal receipts;total;0.00 x10;
                    cash;cheque;0.00;card;
  R12;1;            register totals: R12;1;receipts;total;0.00 x14;cash;cheque;0.00;card;0.00;
                    0.00;receipts without fiscal receipt;r;VAT1..VAT9 turnover;
  R17;1; R18;1; R19;1;   IBFM number, IBFM letters, PIB: R1x;1;value;r;
  Z0;1;             daily clear: sales rows, groups, stands and operator registers to zero; D
  anything else     E
D and E replies are D;000000; / E;000000; (the digits vary for a clean check).

IBFM letters per model, as fMainForm.SetBasicPar picks the model: DP500 "`d" and MP55LD "`g"
(device Cyrillic: they select DP500 / MP55D only when the program's code page is Cyrillic), DP50D
"AE"; MP55 "AB" with IBFM number 000000 and no PIB (not fiscalised); DP50 "AC", fiscalised.
"""

HEADER = b'\x13\x13\x11\x11'
PREFIX_LEN = 26
RESERVED = object()
PADS = ['0', '00', '', '000', '0000', '00000']
ACK_PADS = ['%06d' % i for i in range(20)]

IDENTITY = {
    'DP500': ('`d', '012345', '101234567'),
    'DP50D': ('AE', '012346', '101234568'),
    'MP55LD': ('`g', '012347', '101234569'),
    'MP55': ('AB', '000000', ''),
    'DP50': ('AC', '012348', '101234570'),
}
CONFIG_MAX = [1, 1, 1, 1, 1, 1, 1, 3, 9, 4]


def crc16(data):
    crc = 0
    for b in data:
        crc ^= b << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x8001) & 0xFFFF if crc & 0x8000 else (crc << 1) & 0xFFFF
    return crc


def frame(text):
    body = text.encode('latin-1') + b'\r'
    crc = crc16(body)
    return b'\n' + body + bytes([crc >> 8, crc & 0xFF])


def record(*fields, pads=PADS):
    """Reply frame 'f1;f2;...;'; a RESERVED field takes the first pad that gives a clean check."""
    for pad in pads:
        reply = frame(''.join((pad if f is RESERVED else str(f)) + ';' for f in fields))
        if 0x3B not in reply[-2:] and 0x0A not in reply[-2:]:
            break
    return reply


def accepted():
    return record('D', RESERVED, pads=ACK_PADS)


def refused():
    return record('E', RESERVED, pads=ACK_PADS)


class LineRegister:
    def __init__(self, model):
        if model not in IDENTITY:
            raise SystemExit('unknown model ' + model)
        self.model = model
        self.bad_check = None
        self.silent = None
        self.init_reply = 'ECR;01;'
        self.refused_item = None
        self.reply_delay = 0.005
        self.ack = b'\x06\x13\x13\x13'
        self.buf = bytearray()
        self.articles = {
            1: ['1', 'HLEB', '1', '8600001000010', '45.00', '0', '1', '1'],
            2: ['2', 'MLEKO', '1', '8600002000026', '99.90', '0', '1', '1'],
            5: ['5', 'SOK', '2', '', '120.00', '0', '2', '2'],
            12: ['12', 'KAFA', '2', '', '250.00', '1', '1', '3'],
        }
        self.sales = {1: ('3', '135.00'), 2: ('2', '199.80'), 5: ('1', '120.00')}
        self.operators = {i: ['', ''] for i in range(1, 31)}
        self.operators.update({1: ['MARKO', '1111'], 2: ['JELENA', '2222'], 3: ['PETAR', '']})
        self.cliche_width = 24 if model == 'DP50' else 18
        self.cliches = {i: '' for i in range(1, 13)}
        self.cliches.update({1: '   PRODAVNICA 1', 2: '  GLAVNA ULICA 1', 3: '     BEOGRAD'})
        self.receipt_format = ['2', '3', '1', '0', '1', '0', '0', '0']
        self.config = ['1', '0', '0', '1', '0', '1', '1', '0', '5', '4']
        self.groups = {i: ('0', '0.00') for i in range(1, 11)}
        self.groups.update({1: ('5', '334.80'), 2: ('1', '120.00')})
        self.stands = {i: ('0', '0.00') for i in range(1, 8)}
        self.stands.update({1: ('5', '334.80'), 2: ('1', '120.00')})
        self.operator_registers = {1: ['1', '4', '334.80', '300.00', '34.80', '0.00'],
                                   2: ['2', '1', '120.00', '0.00', '0.00', '120.00']}

    # ---- bytes in, bytes out

    def feed(self, data):
        self.buf += data
        return self._process(False)

    def idle(self):
        return self._process(True)

    def _process(self, idle):
        out = b''
        while True:
            start = self.buf.find(HEADER)
            if start < 0:
                del self.buf[:max(0, len(self.buf) - 3)]
                return out
            del self.buf[:start]
            if len(self.buf) < PREFIX_LEN:
                return out
            rest = self.buf[PREFIX_LEN:]
            if not rest and not idle:
                return out
            if not rest or rest[0] != 0x0A:
                del self.buf[:PREFIX_LEN]
                out += frame(self.init_reply)
                continue
            cr = rest.find(b'\r')
            if cr < 0 or len(rest) < cr + 3:
                if idle:
                    del self.buf[:PREFIX_LEN + 1]
                    continue
                return out
            request = bytes(rest[:cr + 3])
            del self.buf[:PREFIX_LEN + cr + 3]
            if crc16(request[1:cr + 1]) == (request[cr + 1] << 8) | request[cr + 2]:
                out += self.answer(request[1:cr].decode('latin-1'))

    def answer(self, text):
        f = text.split(';')
        if f[0] == self.silent:
            return b''
        handler = getattr(self, 'cmd_' + f[0], None)
        try:
            reply = handler(f) if handler else refused()
        except (ValueError, IndexError, KeyError):
            reply = refused()
        if f[0] == self.bad_check:
            reply = reply[:-1] + bytes([reply[-1] ^ 0x01])
        return reply

    # ---- articles and their sales

    def cmd_I0(self, f):
        n = int(f[1])
        for plu in sorted(self.articles):
            if plu >= n and n != self.refused_item:
                return record('I0', *self.articles[plu], RESERVED)
        return refused()

    def cmd_W0(self, f):
        fields = f[1:9]
        if len(fields) < 8 or not fields[0].isdigit() or '' in (fields[1], fields[2], fields[4]):
            return refused()
        fields[0] = str(int(fields[0]))
        fields[4] = '%.2f' % float(fields[4])
        self.articles[int(fields[0])] = fields
        return accepted()

    def cmd_C0(self, f):
        self.articles.pop(int(f[1]), None)
        self.sales.pop(int(f[1]), None)
        return accepted()

    def cmd_T0(self, f):
        n = int(f[1])
        for plu in sorted(self.sales):
            if plu >= n:
                return record('T0', plu, 0, 0, 0, 0, 0, 0, 0, RESERVED, *self.sales[plu])
        return accepted()

    # ---- operators, cliches, receipt format, configuration

    def cmd_R2(self, f):
        i = int(f[1])
        return record('R2', i, *self.operators[i], RESERVED)

    def cmd_W2(self, f):
        i = int(f[1])
        if i not in self.operators:
            return refused()
        self.operators[i] = [f[2], f[3]]
        return accepted()

    def cmd_R6(self, f):
        i = int(f[1])
        return record('R6', i, self.cliches[i], RESERVED)

    def cmd_W6(self, f):
        i = int(f[1])
        if i not in self.cliches or len(f[2]) > self.cliche_width:
            return refused()
        self.cliches[i] = f[2]
        return accepted()

    def cmd_R5(self, f):
        values = list(self.receipt_format)
        pads = ['0', ''] if values[6] == '0' else [values[6]]
        values[6] = RESERVED
        return record('R5', *values, pads=pads)

    def cmd_W5(self, f):
        values = f[2:10]
        if len(values) < 8 or any(len(v) != 1 or not v.isdigit() for v in values):
            return refused()
        self.receipt_format = values
        return accepted()

    def cmd_R1(self, f):
        return record('R1', 1, *self.config, RESERVED)

    def cmd_W1(self, f):
        values = f[2:12]
        if len(values) < 10 or any(not (len(v) == 1 and v.isdigit() and int(v) <= top)
                                   for v, top in zip(values, CONFIG_MAX)):
            return refused()
        self.config = values
        return accepted()

    # ---- reports and totals

    def cmd_R10(self, f):
        i = int(f[1])
        return record('R10', i, *self.groups[i], RESERVED)

    def cmd_R3(self, f):
        i = int(f[1])
        return record('R3', i, *self.stands[i], RESERVED)

    def cmd_R11(self, f):
        i = int(f[1])
        operator, receipts, total, cash, cheque, card = self.operator_registers[i]
        return record('R11', i, RESERVED, operator, receipts, total, *['0.00'] * 10,
                      cash, cheque, '0.00', card)

    def cmd_R12(self, f):
        return record('R12', 1, '15', '1334.40', *['0.00'] * 14, '1100.00', '34.40', '0.00',
                      '200.00', '0.00', '0.00', '2', RESERVED,
                      '1000.00', '300.00', '34.40', *['0.00'] * 6)

    def cmd_Z0(self, f):
        self.sales.clear()
        self.groups = {i: ('0', '0.00') for i in self.groups}
        self.stands = {i: ('0', '0.00') for i in self.stands}
        for values in self.operator_registers.values():
            values[1:] = ['0', '0.00', '0.00', '0.00', '0.00']
        return accepted()

    # ---- identity

    def cmd_R18(self, f):
        return record('R18', 1, IDENTITY[self.model][0], RESERVED)

    def cmd_R17(self, f):
        return record('R17', 1, IDENTITY[self.model][1], RESERVED)

    def cmd_R19(self, f):
        return record('R19', 1, IDENTITY[self.model][2], RESERVED)
