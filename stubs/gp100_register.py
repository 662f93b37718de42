"""Stand-in for the GP100 cash register (binary protocol), a device we don't have.

Used by ecr_sim.py (--model GP100 --status-word 0x1B0). Frames both ways are 02 N body ckHi ckLo, body =
command byte + data, ck = 16-bit sum of N and the body. Replies echo the request's command byte; status
replies are 7F xx (RESPONSE_OK 7F 00, BARCODE_NOT_VALID 7F 11, ADVERTISEMENT_NOT_DEFINED 7F 18). The host's
lone 06 acknowledgements, bytes outside a frame and frames with a wrong sum are ignored; a partial frame is
dropped after ~30 ms of silence. Integers are little-endian, text is ASCII padded with spaces.
ecr_sim.py's --bad-check takes a command byte in hex (e.g. 24): its replies then carry a wrong sum;
--short-reply (short_reply) one whose replies are then RESPONSE_OK alone; --pib sets pib.

Tables in memory (seeded below): articles by slot (42-byte records when the status word is below 0x1B0,
48-byte printer-mode records from 0x1B0 on), cashiers, departments, journal, header and advertisement lines,
device settings, clock, cash totals. Writes and deletes change them, so a write reads back.
"""
import struct

NO_KEY = 0xFFFFFFFFFC00          # article "no key" marker (read back as -1)
PAGE_ARTICLES = 5                # article records per cmd 13 page
PAGE_JOURNAL = 12                # 20-byte journal records per cmd 19 page
T0 = 757929600                   # 2024-01-07 08:00:00 as seconds since 2000-01-01


def frame(cmd, data=b''):
    body = bytes([cmd]) + bytes(data)
    s = (len(body) + sum(body)) & 0xFFFF
    return bytes([2, len(body)]) + body + bytes([s >> 8, s & 0xFF])


OK = frame(0x7F, b'\x00')
BARCODE_NOT_VALID = frame(0x7F, b'\x11')
ADVERTISEMENT_NOT_DEFINED = frame(0x7F, b'\x18')


def text(s, width):
    return s.encode('ascii')[:width].ljust(width, b' ')


def line(flag, s):
    return bytes([flag]) + text(s, 18)


def cashier(level, number, name):
    return bytes([level]) + number.to_bytes(3, 'little') + text(name, 12) + b'      \xff\xff'


class GP100Register:
    def __init__(self, status_word=0x1B0):
        self.status_word = status_word
        self.printer = status_word >= 0x1B0
        self.bad_check = None
        self.short_reply = None
        self.buf = b''
        # articles: slot -> [key, name bytes, price, group, tax byte (taxA << 4 | taxV), price type]
        names = ['HLEB', 'MLEKO 1L', 'JOGURT', 'SIR 500G', 'JAJA 10', 'KAFA 200G', 'CAJ', 'SECER 1KG',
                 'BRASNO 1KG', 'ULJE 1L', 'SO', 'VODA 1.5L']
        self.plu = {i: [8600000000001 + i, names[i].encode(), (i + 1) * 1150, 1 + i % 3, 0x30 | (i % 2),
                        i + 1 if self.printer else -1] for i in range(12)}
        self.cashiers = bytearray(cashier(1, 1, 'PERA') + cashier(2, 2, 'MIKA') + cashier(3, 3, 'ZIKA')
                                  + cashier(0, 0xFFFFFF, '') * 7)
        self.dep_names = bytearray(b''.join(text(n, 18) for n in
                                            ['HRANA', 'PICE', 'VOCE', 'POVRCE', 'MLECNI', 'PEKARA', 'KOZMETIKA', 'OSTALO']))
        self.dep_prices = [(i + 1) * 1000 for i in range(8)]
        self.journal = self.seed_journal()
        self.header = bytearray(line(0x3F, 'PRODAVNICA PRIMER') + line(0x7F, 'BULEVAR 1') + line(0x20, '11000 BEOGRAD')
                                + line(0x20, 'PIB 101234567') + line(0x20, '') * 4)
        self.advertisement = bytearray(line(0x20, 'HVALA NA POSETI') + line(0x3F, 'DOBRODOSLI') + line(0x20, '') * 6)
        self.settings = bytearray([0x12, 0x00, 0x31, 0x05, 0x00, 0x10, 0x0F, 0x01])
        self.clock = bytearray([10, 30, 0, 15, 3, 24])               # hh mm ss dd MM yy
        self.cash = [250000, 12000, 1530000]                         # cash in, back in till, turnover
        self.ibfm = text('AB123456', 8)
        self.pib = text('101234567', 16)

    @staticmethod
    def seed_journal():
        # bills 101..108: a cashier log on 101 and 105, two or three sales (bill 104 with a storno), one payment
        recs = []
        t = T0
        for bill in range(101, 109):
            if bill in (101, 105):
                c = 1 if bill == 101 else 2
                recs.append(struct.pack('<ii', bill, t) + text('PRIJAVA', 10) + bytes([c | c << 5 | 0x80, 4]))
            items = [(1000, 1150, 8600000000001), (2500, 2300 + bill, 8600000000002)]
            if bill % 3 == 0:
                items.append((500, 4600, 8600000000004))
            total = 0
            for q, p, plu in items:
                total += q * p // 1000
                recs.append(struct.pack('<iii', bill, q, p) + plu.to_bytes(6, 'little') + bytes([0x30, 1]))
            if bill == 104:
                q, p, plu = items[0]
                total -= q * p // 1000
                recs.append(struct.pack('<iii', bill, q, p) + plu.to_bytes(6, 'little') + bytes([0x30, 5]))
            recs.append(struct.pack('<iqi', bill, total, t + 60) + bytes([bill % 2, 0, 0, 2]))
            t += 600
        return recs

    # --- byte stream -------------------------------------------------------------------------------

    def feed(self, data):
        self.buf += data
        out = b''
        while True:
            start = self.buf.find(b'\x02')
            if start < 0:
                self.buf = b''
                break
            self.buf = self.buf[start:]
            if len(self.buf) < 2 or len(self.buf) < self.buf[1] + 4:
                break
            n = self.buf[1]
            req, self.buf = self.buf[:n + 4], self.buf[n + 4:]
            s = (n + sum(req[2:n + 2])) & 0xFFFF
            if n == 0 or req[-2:] != bytes([s >> 8, s & 0xFF]):
                continue
            reply = self.answer(req[2:n + 2])
            if self.short_reply is not None and req[2] == int(self.short_reply, 16):
                reply = OK
            if self.bad_check is not None and req[2] == int(self.bad_check, 16):
                reply = reply[:-1] + bytes([reply[-1] ^ 0x01])
            out += reply
        return out

    def idle(self):
        self.buf = b''
        return b''

    # --- commands ----------------------------------------------------------------------------------

    def answer(self, body):
        cmd, d = body[0], body[1:]
        if cmd == 0x13:
            return self.plu_page(struct.unpack('<i', d[:4])[0])
        if cmd == 0x0A:                                              # unknown key: an empty record
            key = struct.unpack('<q', d[:8])[0]
            return frame(cmd, self.plu_record(self.find_plu(key, None), key))
        if cmd == 0x0C:
            return self.program_plu(d)
        if cmd == 0x12:
            slot = self.find_plu(struct.unpack('<q', d[:8])[0], None)
            if slot is None:
                return BARCODE_NOT_VALID
            del self.plu[slot]
            return OK
        if cmd == 0x0E:
            self.plu.clear()
            return OK
        if cmd == 0x25:
            if len(d) == 240:                                        # unused records come as zeros
                self.cashiers[:] = d
                for k in range(10):
                    self.cashiers[24 * k + 4:24 * k + 16] = self.cashiers[24 * k + 4:24 * k + 16].replace(b'\x00', b' ')
                return OK
            return frame(cmd, self.cashiers)
        if cmd == 0x24:
            if len(d) == 144:
                self.dep_names[:] = d.replace(b'\x00', b' ')
                return OK
            return frame(cmd, self.dep_names + b''.join(struct.pack('<q', p) for p in self.dep_prices))
        if cmd == 0x19:
            if len(d) >= 12:
                return self.journal_page(d)
            bills = [struct.unpack('<i', r[:4])[0] for r in self.journal] or [0]
            return frame(cmd, struct.pack('<iii', min(bills), max(bills), len(self.journal)))
        if cmd == 0x18:
            self.journal = []
            return OK
        if cmd == 0x14:
            if d:
                self.put_lines(self.header, d)
                return OK
            return frame(cmd, self.header)
        if cmd == 0x16:
            if d[:2] == b'\x00\xff' and len(d) == 2:
                if all(self.advertisement[19 * k + 1:19 * k + 19].strip(b' \x00\xff') == b'' for k in range(8)):
                    return ADVERTISEMENT_NOT_DEFINED
                return frame(cmd, b'\x00' + self.advertisement)
            self.put_lines(self.advertisement, d)
            return OK
        if cmd == 0x2C:
            if len(d) >= 8:
                self.settings[:] = d[:8]
                return OK
            return frame(cmd, self.settings)
        if cmd == 0x01:
            if len(d) >= 6:
                self.clock[:] = d[:6]
                return OK
            return frame(cmd, self.clock)
        if cmd == 0x09:
            return frame(cmd, struct.pack('<h', 0) + bytes([1, 0, 0]) + bytes([8, 0, 0, 1, 2, 24])
                         + bytes([21, 0, 0, 14, 3, 24]) + self.ibfm + self.pib)
        if cmd == 0x02 and d[:1] in (b'\x00', b'\x01'):
            return frame(cmd, self.ibfm if d[0] == 0 else self.pib)
        if cmd == 0x2F:
            last = max([struct.unpack('<i', r[:4])[0] for r in self.journal] or [0])
            return frame(cmd, struct.pack('<H6xii', self.status_word, last, 42))
        if cmd == 0x3E:
            return frame(cmd, text('356938035643809', 24) + text('MTS', 24) + text('10.0.0.15', 24)
                         + text('GPRS ONLINE', 24) + struct.pack('<h', 23) + bytes([0xA0, 1]))
        if cmd == 0x37:
            if d == b'\xff':
                return frame(cmd, struct.pack('<qqq', *self.cash))
            if len(d) == 9:                                          # cash in (type 0) / out (type 1)
                amount = struct.unpack('<q', d[1:9])[0]
                self.cash[0] += -amount if d[0] else amount
            return OK
        # 05 resets, 06 GPRS resets, 1B/1F GPRS settings, 2D prints, 65 test connection and the rest
        return OK

    # --- articles ----------------------------------------------------------------------------------

    def find_plu(self, key, ptype):
        for slot, a in self.plu.items():
            if (key < NO_KEY and a[0] == key) or (key >= NO_KEY and a[0] >= NO_KEY and ptype is not None
                                                  and ptype != -1 and a[5] == ptype):
                return slot
        return None

    def plu_record(self, slot, key=NO_KEY):
        a = self.plu[slot] if slot is not None else [key, b'', 0, 0, 0, -1]
        width = 32 if self.printer else 28
        name = a[1][:width].ljust(width, b' ') if slot is not None else b'\xff' * width
        rec = struct.pack('<q', a[0]) + name + struct.pack('<i', a[2]) + bytes([a[3], a[4]])
        return rec + struct.pack('<h', a[5]) if self.printer else rec

    def plu_page(self, pos):
        slots = sorted(s for s in self.plu if s >= pos)[:PAGE_ARTICLES]
        if not slots:
            return OK
        recs = [self.plu_record(s) for s in slots]
        return frame(0x13, struct.pack('<i', slots[-1]) + b''.join(bytes([len(r)]) + r for r in recs))

    def program_plu(self, d):
        width = 32 if len(d) == 48 else 28
        if len(d) not in (44, 48):
            return BARCODE_NOT_VALID
        key = struct.unpack('<q', d[:8])[0]
        name = d[8:8 + width].rstrip(b' \xff')
        price = struct.unpack('<i', d[8 + width:12 + width])[0]
        ptype = struct.unpack('<h', d[14 + width:16 + width])[0]
        slot = self.find_plu(key, ptype)
        if slot is None:
            slot = next(i for i in range(len(self.plu) + 1) if i not in self.plu)
        self.plu[slot] = [key, name, price, d[12 + width], d[13 + width], ptype]
        return OK

    # --- journal, lines ----------------------------------------------------------------------------

    def journal_page(self, d):
        page, frm, to = struct.unpack('<h2xii', d[:12])
        recs = [r for r in self.journal if frm <= struct.unpack('<i', r[:4])[0] and
                (to == 0 or struct.unpack('<i', r[:4])[0] <= to)]
        part = recs[page * PAGE_JOURNAL:(page + 1) * PAGE_JOURNAL]
        if page < 0 or not part:
            return frame(0x19, struct.pack('<h2x', page))
        return frame(0x19, struct.pack('<h2x', page + 1) + b''.join(part))

    @staticmethod
    def put_lines(table, d):
        # 8 lines of flag + 18 characters; a leading byte (advertisement number) is skipped
        lines = d[len(d) % 19:][:152]
        table[:len(lines)] = lines
