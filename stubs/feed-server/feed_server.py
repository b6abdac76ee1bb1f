#!/usr/bin/env python3
"""Stand-in for the maintenance feed, the software-upgrade feed and the analytics collector.

Usage: python3 feed_server.py [port]   (default 18765, binds 127.0.0.1 only)
  GET  /maintenance.xml -> feeds/maintenance.xml
  GET  /upgrade/...     -> feeds/upgrade.xml
  GET  anything else    -> small HTML page naming the path (browser targets)
  POST /collect         -> appends "User-Agent<TAB>body" to ${TMPDIR:-/tmp}/stub-analytics.log
Feed files are read on every request, so edit them to change what the programs see.
"""
import html
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

FEEDS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "feeds")
LOG = os.path.join(os.environ.get("TMPDIR") or "/tmp", "stub-analytics.log")


class Handler(BaseHTTPRequestHandler):
    def _send(self, code, ctype, body):
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def _feed(self, name):
        try:
            with open(os.path.join(FEEDS, name), "rb") as f:
                self._send(200, "application/xml; charset=utf-8", f.read())
        except OSError as e:
            self._send(404, "text/plain", ("missing feed %s: %s\n" % (name, e.strerror)).encode())

    def do_GET(self):
        path = self.path.split("?", 1)[0]
        if path == "/maintenance.xml":
            self._feed("maintenance.xml")
        elif path.startswith("/upgrade/"):
            self._feed("upgrade.xml")
        else:
            p = html.escape(self.path)
            self._send(200, "text/html; charset=utf-8",
                       ("<!DOCTYPE html><html><head><title>%s</title></head><body>"
                        "<h1>Local stand-in page</h1><p>Requested path: <code>%s</code></p>"
                        "</body></html>\n" % (p, p)).encode())

    do_HEAD = do_GET

    def do_POST(self):
        n = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(n) if n > 0 else b""
        if self.path.split("?", 1)[0] != "/collect":
            self._send(404, "text/plain", b"not found\n")
            return
        line = "%s\t%s\n" % (self.headers.get("User-Agent", ""),
                             body.decode("utf-8", "replace").replace("\r", " ").replace("\n", " "))
        with open(LOG, "a", encoding="utf-8") as f:
            f.write(line)
        self._send(200, "text/plain", b"ok\n")

    def log_message(self, fmt, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 18765
    srv = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("feed server on http://127.0.0.1:%d/" % port, flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass
