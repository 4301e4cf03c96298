#!/usr/bin/env python3
"""Stand-in for the USB pen device, and for the kernel's hidraw interface to it.

It makes ROOT/sys/class/hidraw/hidraw0/device/uevent with the given vendor and product IDs and
ROOT/dev/hidraw0 as a link to a raw-mode pty that it holds. Output reports written there (65 bytes,
report ID first, then 02, the command length and the command) are answered or printed; input
reports (64 bytes) carry the replies and the pen packets of the lines read on stdin:
  down X Y | move X Y | up | hover X Y | button 1|0 | battery low|normal | unplug | plug | sleep MS
Every command received is printed to stderr. Run the programs with PEGASUS_HID_ROOT=ROOT.

usage: pen.py ROOT VID PID [--product N] [--firmware A.B]   (VID and PID in hex)
"""
import argparse
import os
import select
import shutil
import struct
import sys
import threading
import time
import tty

REPORT = 64
OUT_REPORT = 65


class Pen:
    def __init__(self, root, vid, pid, product, firmware):
        self.root, self.vid, self.pid = root, vid, pid
        self.product, self.firmware = product, firmware
        self.device_id = 0
        self.raw_mode = False
        self.master = self.slave = None
        self.lock = threading.Lock()
        self.x = self.y = 0
        self.contact = self.hover = self.button = False

    def log(self, text):
        print("pen: " + text, file=sys.stderr, flush=True)

    # The device node comes and goes as the pen is plugged and unplugged.
    def plug(self):
        if self.master is not None:
            return
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)
        node = os.path.join(self.root, "sys/class/hidraw/hidraw0/device")
        os.makedirs(node, exist_ok=True)
        os.makedirs(os.path.join(self.root, "dev"), exist_ok=True)
        link = os.path.join(self.root, "dev/hidraw0")
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(self.slave), link)
        with open(os.path.join(node, "uevent"), "w") as f:
            f.write("DRIVER=hid-generic\nHID_ID=0003:%08X:%08X\nHID_NAME=Pen\n" % (self.vid, self.pid))
        self.reader = threading.Thread(target=self.read_reports, args=(self.master,), daemon=True)
        self.reader.start()
        self.log("plugged %04X:%04X at %s" % (self.vid, self.pid, link))

    def unplug(self):
        if self.master is None:
            return
        shutil.rmtree(os.path.join(self.root, "sys/class/hidraw/hidraw0"), ignore_errors=True)
        link = os.path.join(self.root, "dev/hidraw0")
        if os.path.lexists(link):
            os.remove(link)
        # The reader must leave its read first: a file still being read is not closed, and the
        # other side of the pty would not see the hangup.
        with self.lock:
            master, slave = self.master, self.slave
            self.master = self.slave = None
        self.reader.join()
        os.close(master)
        os.close(slave)
        self.log("unplugged")

    def send(self, data):
        report = bytes(data) + bytes(REPORT - len(data))
        with self.lock:
            if self.master is not None:
                os.write(self.master, report)

    def read_reports(self, master):
        buffer = b""
        while self.master == master:
            if not select.select([master], [], [], 0.1)[0]:
                continue
            try:
                chunk = os.read(master, 4096)
            except OSError:
                return
            if not chunk:
                return
            buffer += chunk
            while len(buffer) >= OUT_REPORT:
                report, buffer = buffer[:OUT_REPORT], buffer[OUT_REPORT:]
                self.command(report[3:3 + report[2]])

    def command(self, cmd):
        text = " ".join("%02X" % b for b in cmd)
        if cmd[:1] == b"\x95":
            self.log("cmd %s: version" % text)
            major, minor = (int(v) for v in self.firmware.split("."))
            self.send([0x80, 0xA9, self.product, major, minor, 1, 0, 1, 0, 0, 1])
        elif cmd[:1] == b"\x98":
            self.log("cmd %s: raw mode on" % text)
            self.send([0x80, 0x98])
            self.raw_mode = True
        elif cmd[:1] == b"\x99":
            self.log("cmd %s: raw mode off" % text)
            self.raw_mode = False
        elif cmd[:1] == b"\xB3":
            self.log("cmd %s: disconnect" % text)
        elif cmd[:1] != b"\x80" or len(cmd) < 2:
            self.log("cmd %s" % text)
        elif cmd[1] == 0xB5:
            self.log("cmd %s: pen mode %d tablet mode %d" % (text, cmd[2], cmd[3]))
        elif cmd[1] == 0xBA:
            self.log("cmd %s: os %d" % (text, cmd[3]))
        elif cmd[1] == 0xB7:
            self.log("cmd %s: date %d minutes" % (text, struct.unpack("<i", cmd[2:6])[0]))
        elif 0xCA <= cmd[1] <= 0xCF:
            self.log("cmd %s: calibration %02X %d" % (text, cmd[1], struct.unpack("<i", cmd[2:6])[0]))
        elif cmd[1] == 0xD0:
            self.device_id = struct.unpack("<i", cmd[2:6])[0]
            self.log("cmd %s: set id %d" % (text, self.device_id))
            self.send([0x81, 0xD0, 0])
        elif cmd[1] == 0xD1:
            self.log("cmd %s: get id" % text)
            self.send([0x81, 0xD1] + list(struct.pack("<i", self.device_id)))
        elif cmd[1] == 0xD2:
            self.device_id = 0
            self.log("cmd %s: clear id" % text)
            self.send([0x81, 0xD2, 0])
        elif cmd[1] == 0xD3:
            self.log("cmd %s: chip id" % text)
            self.send([0x81, 0xD3] + list(range(1, 13)))
        elif cmd[1] == 0xC0:
            self.log("cmd %s: note count" % text)
            self.send([0x81, 0xC0, 0, 0])
        else:
            self.log("cmd %s" % text)

    # A pen packet: battery bits and the 0x40 mark, state bits, then X and Y little-endian.
    def packet(self, battery=0):
        state = (1 if self.contact else 0) | (2 if self.button else 0) | (8 if self.hover else 0)
        self.send([0x40 | battery, state] + list(struct.pack("<hh", self.x, self.y)))

    def line(self, words):
        verb, args = words[0], words[1:]
        if verb in ("down", "move", "hover"):
            x, y = int(args[0]), int(args[1])
            struct.pack("<hh", x, y)  # a position out of range is refused before it is kept
            self.x, self.y = x, y
            self.contact, self.hover = verb != "hover", verb == "hover"
            self.packet()
        elif verb == "up":
            self.contact = self.hover = False
            self.packet()
        elif verb == "button":
            self.button = args[0] == "1"
            self.packet()
        elif verb == "battery":
            self.packet(1 if args[0] == "low" else 2)
        elif verb == "unplug":
            self.unplug()
        elif verb == "plug":
            self.plug()
        elif verb == "sleep":
            time.sleep(int(args[0]) / 1000.0)
        else:
            self.log("unknown line: " + " ".join(words))


def main():
    parser = argparse.ArgumentParser(description="USB pen stand-in")
    parser.add_argument("root")
    parser.add_argument("vid", type=lambda v: int(v, 16))
    parser.add_argument("pid", type=lambda v: int(v, 16))
    parser.add_argument("--product", type=int, default=10)
    parser.add_argument("--firmware", default="1.7")
    args = parser.parse_args()
    pen = Pen(args.root, args.vid, args.pid, args.product, args.firmware)
    pen.plug()
    for line in sys.stdin:
        if line.split():
            try:
                pen.line(line.split())
            except (IndexError, ValueError, struct.error):
                pen.log("did not understand: " + line.strip())
    # Stdin is done: the pen stays plugged in until the stand-in is stopped.
    threading.Event().wait()


if __name__ == "__main__":
    main()
