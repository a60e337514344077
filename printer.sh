#!/usr/bin/env bash
# Makes CUPS' PDF printer the default printer: the device that stands in for the kiosk's printer.
lpstat -r 2>/dev/null | grep -q "is running" || /usr/sbin/cupsd
for i in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
cupsenable PDF; cupsaccept PDF; lpadmin -d PDF
