#!/usr/bin/env python3
"""Stand-in for the vendor's driver file server, which can't be had here.

It answers proxy-style requests for any host, so the driver updater keeps its URLs and is pointed here by http_proxy:
/cloudpms_driver/{ProductType}.json is the listing of that name beside this file, and
/cloudpms_driver/drivers/{package}.zip is the folder of that name, zipped on request; anything else is 404.
Usage: python3 server.py [port]   (port 8000 by default, on 127.0.0.1)
"""
import io
import os
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

ROOT = os.path.dirname(os.path.abspath(__file__))


def zip_folder(folder):
    buffer = io.BytesIO()
    with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as archive:
        for dir_path, _, names in os.walk(folder):
            for name in names:
                path = os.path.join(dir_path, name)
                archive.write(path, os.path.relpath(path, folder).replace(os.sep, "/"))
    return buffer.getvalue()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        local = os.path.normpath(os.path.join(ROOT, unquote(urlsplit(self.path).path).lstrip("/")))
        body = None
        if local.startswith(ROOT + os.sep):
            if local.endswith(".json") and os.path.isfile(local):
                with open(local, "rb") as f:
                    body = f.read()
            elif local.endswith(".zip") and os.path.isdir(local[:-4]):
                body = zip_folder(local[:-4])
        if body is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", "application/zip" if local.endswith(".zip") else "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8000
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
