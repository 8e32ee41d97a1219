#!/usr/bin/env python3
"""
Stand-in for a monitor firmware updater (the vendor's Windows program, which the main app finds in
its firmware folder as "<model>_<level>.exe" and runs with the monitor's GDI display name). Copied
there under such a name, it "installs" <level>: in the file MIVOTEC_DISPLAYS names (the display
host stand-in's displays file) it sets the current value of VcpC9, the firmware level, of the
display whose Gdi= is the argument. The file is locked while it is changed, as the display host
does. Exit code 0 on success; 1 when that display has no VcpC9 or the level is above its maximum;
2 when the name, the argument or MIVOTEC_DISPLAYS is missing.
"""
import fcntl
import os
import re
import sys


def main():
    name = os.path.splitext(os.path.basename(sys.argv[0]))[0]
    level = re.search(r"_(?:0[xX])?([0-9A-Fa-f]+)$", name)
    path = os.environ.get("MIVOTEC_DISPLAYS")
    if len(sys.argv) != 2 or not level or not path:
        return 2
    level = int(level.group(1), 16)

    with open(path, "r+", encoding="utf-8") as f:
        fcntl.flock(f, fcntl.LOCK_EX)
        lines = f.read().split("\n")
        # Each section: its Gdi= value and the index of its VcpC9= line.
        sections, gdi, vcp = [], None, None
        for i, line in enumerate(lines + ["["]):
            text = line.strip()
            if text.startswith("["):
                sections.append((gdi, vcp))
                gdi, vcp = None, None
            elif "=" in text:
                key, value = (p.strip() for p in text.split("=", 1))
                if key.lower() == "gdi":
                    gdi = value
                elif key.lower() == "vcpc9":
                    vcp = i
        found = [v for g, v in sections if g and g.lower() == sys.argv[1].lower() and v is not None]
        if not found:
            return 1
        maximum = lines[found[0]].split("=", 1)[1].split("/")[1].strip()
        if level > int(maximum, 0):
            return 1
        lines[found[0]] = "VcpC9=0x%04X/%s" % (level, maximum)
        f.seek(0)
        f.write("\n".join(lines))
        f.truncate()
    return 0


sys.exit(main())
