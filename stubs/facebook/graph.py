#!/usr/bin/env python3
"""Stand-in for the Facebook Graph API and its sign-in, for PhotoSketcher's sharing.

An http.server on 127.0.0.1 (PhotoSketcher's FacebookGraphUrl setting points there):
  POST /login  username=...          -> {"access_token": ..., "name": ...}   (sign-in)
  POST /logout access_token=...      -> {"success": true}                    (sign-out)
  GET  /me, GET /me/albums           -> the user, and the user's two albums
  POST /{album}/photos source=<file> -> stores the photo as DIR/{album}/{n}.jpg
Every call but /login needs a valid access_token; a bad one gets error 190.

usage: graph.py [--port 8765] [--dir DIR]
"""
import argparse
import email
import json
import os
import secrets
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

TOKENS = {}
DIR = "."


class Graph(BaseHTTPRequestHandler):
    def reply(self, status, data):
        body = json.dumps(data).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def fields(self):
        """The query fields, and for a POST the form fields and files of its body."""
        url = urllib.parse.urlparse(self.path)
        fields = {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()}
        files = {}
        if self.command == "POST":
            body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
            ctype = self.headers.get("Content-Type", "")
            if ctype.startswith("multipart/form-data"):
                message = email.message_from_bytes(b"Content-Type: " + ctype.encode() + b"\r\n\r\n" + body)
                for part in message.get_payload():
                    name = part.get_param("name", header="content-disposition")
                    if part.get_filename():
                        files[name] = part.get_payload(decode=True)
                    else:
                        fields[name] = part.get_payload(decode=True).decode()
            else:
                fields.update({k: v[0] for k, v in urllib.parse.parse_qs(body.decode()).items()})
        return url.path, fields, files

    def handle_call(self):
        path, fields, files = self.fields()
        print("graph: %s %s" % (self.command, path), file=sys.stderr, flush=True)
        if path == "/login" and self.command == "POST":
            name = fields.get("username", "").strip()
            if not name:
                return self.reply(400, {"error": {"message": "A user name is needed.", "code": 100}})
            token = secrets.token_hex(16)
            TOKENS[token] = name
            return self.reply(200, {"access_token": token, "name": name})
        user = TOKENS.get(fields.get("access_token", ""))
        if user is None:
            return self.reply(400, {"error": {"message": "Invalid OAuth access token.", "code": 190}})
        if path == "/logout" and self.command == "POST":
            del TOKENS[fields["access_token"]]
            return self.reply(200, {"success": True})
        if path == "/me":
            return self.reply(200, {"id": user, "name": user})
        if path == "/me/albums":
            return self.reply(200, {"data": [{"id": user + "-photos", "name": "Photos"},
                                             {"id": user + "-sketches", "name": "Sketches"}]})
        parts = path.strip("/").split("/")
        if len(parts) == 2 and parts[1] == "photos" and self.command == "POST" and "source" in files:
            folder = os.path.join(DIR, parts[0])
            os.makedirs(folder, exist_ok=True)
            n = len(os.listdir(folder)) + 1
            with open(os.path.join(folder, "%d.jpg" % n), "wb") as f:
                f.write(files["source"])
            return self.reply(200, {"id": "%s-%d" % (parts[0], n)})
        return self.reply(404, {"error": {"message": "Unknown path " + path, "code": 803}})

    do_GET = handle_call
    do_POST = handle_call

    def log_message(self, format, *args):
        pass


def main():
    global DIR
    parser = argparse.ArgumentParser(description="Graph API stand-in")
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--dir", default=".")
    args = parser.parse_args()
    DIR = args.dir
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Graph)
    print("graph: listening on http://127.0.0.1:%d/" % args.port, file=sys.stderr, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
