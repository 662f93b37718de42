#!/usr/bin/env python3
"""Stand-in for the cash register on the other end of the serial cable.

The register is a device we don't have. This program opens a pseudo-terminal, links it at a path that
Mono's SerialPort.GetPortNames() lists (default /dev/ttyS90) and answers on it as the register does:
the line protocol (models DP500, DP50D, MP55LD, MP55, DP50; line_register.py) or GP100
(gp100_register.py). Its tables live in memory, seeded with a few records.

    python3 stubs/ecr_sim.py [--link /dev/ttyS90] [--model DP500|DP50D|MP55LD|MP55|DP50|GP100]
                             [--status-word 0x1B0] [--bad-check R2] [--silent R5] [--init-reply ECR;01;]
                             [--pib 101234567] [--short-reply 24] [--refuse-item 2]

--bad-check answers one command (line protocol: its letters, e.g. R2) with a wrong check, for the
tests of the host's check; --silent leaves one line-protocol command (e.g. R5) unanswered, for the
tests of a register that does not answer it. --init-reply (line protocol) is the text of the reply
to the connect request, default ECR;01; (tests: a reply whose check holds the byte 0A); --refuse-item
answers the article lookup (I0) of one PLU with E, its sales staying (tests: the detail items report). GP100:
--pib is the PIB the fiscal memory status gives (tests: one shorter than nine characters);
--short-reply answers one command (its byte in hex) with the bare RESPONSE_OK (tests: a reply too
short for the host's parser). SIGTERM ends the program like Ctrl+C, and so does the end of the
process that started it: the link is removed.
"""
import argparse
import os
import select
import signal
import sys
import termios
import time
import tty


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--link', default='/dev/ttyS90')
    parser.add_argument('--model', default='DP500')
    parser.add_argument('--status-word', default='0x1B0', help='GP100 device status word (>= 0x1B0: printer mode)')
    parser.add_argument('--bad-check', help='answer this command with a wrong check (tests)')
    parser.add_argument('--silent', help='leave this line-protocol command unanswered (tests)')
    parser.add_argument('--init-reply', help='line protocol: text of the connect reply (tests)')
    parser.add_argument('--refuse-item', type=int, help='line protocol: answer I0 of this PLU with E (tests)')
    parser.add_argument('--pib', help='GP100: the PIB (tests)')
    parser.add_argument('--short-reply', help='GP100: answer this command with RESPONSE_OK only (tests)')
    args = parser.parse_args()
    signal.signal(signal.SIGTERM, signal.default_int_handler)

    if args.model.upper() == 'GP100':
        from gp100_register import GP100Register, text
        register = GP100Register(int(args.status_word, 0))
        register.pib = text(args.pib, 16) if args.pib is not None else register.pib
        register.short_reply = args.short_reply
    else:
        from line_register import LineRegister
        register = LineRegister(args.model.upper())
        register.init_reply = args.init_reply or register.init_reply
        register.refused_item = args.refuse_item
    register.bad_check = args.bad_check
    register.silent = args.silent

    master, slave = os.openpty()
    tty.setraw(slave)
    attrs = termios.tcgetattr(slave)
    attrs[2] &= ~(termios.CRTSCTS | termios.IXON | termios.IXOFF)
    termios.tcsetattr(slave, termios.TCSANOW, attrs)
    if os.path.lexists(args.link):
        os.unlink(args.link)
    os.symlink(os.ttyname(slave), args.link)
    print('ready ' + args.link, flush=True)
    parent = os.getppid()
    delay = getattr(register, 'reply_delay', 0)
    pending = []    # (time due, reply): each reply leaves `delay` seconds after its request came in
    last = time.monotonic()
    try:
        while os.getppid() == parent:
            wait = min([0.03] + [due - time.monotonic() for due, _ in pending[:1]])
            ready, _, _ = select.select([master], [], [], max(0, wait))
            now = time.monotonic()
            reply = b''
            if ready:
                try:
                    data = os.read(master, 4096)
                except OSError:
                    continue
                last = now
                ack = getattr(register, 'ack', None)
                if ack and ack in data:
                    # The host has read a reply: the replies to the copies it sent before are
                    # no longer awaited, and one still going out would be taken for the next.
                    before, _, data = data.rpartition(ack)
                    register.feed(before)
                    pending.clear()
                reply = register.feed(data)
            elif now - last >= 0.03:
                reply = register.idle()
            if reply:
                pending.append((now + delay, reply))
            while pending and pending[0][0] <= time.monotonic():
                os.write(master, pending.pop(0)[1])
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.islink(args.link):
            os.unlink(args.link)


if __name__ == '__main__':
    sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
    main()
