#!/usr/bin/python3
"""Stand-in for the document (DM), OCR, form-parser and upload services and the FTP server
that the API tester checks. HTTP on 127.0.0.1:80, FTP on 127.0.0.1:21.

Text recognition hands on to tesseract; FTP is pyftpdlib. The DM store is stubs/dm; uploads
and results go to a work folder made at start (stubs/work), whose completed/ holds NAME.txt.
"""
import email.parser
import email.policy
import json
import os
import shutil
import subprocess
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse
from xml.sax.saxutils import escape

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
DM = os.path.join(HERE, "dm")
WORK = os.path.join(HERE, "work")
COMPLETED = os.path.join(WORK, "completed")


def recognise(path):
    return subprocess.run(["tesseract", path, "stdout"], capture_output=True, text=True).stdout


def output_of(path):
    return os.path.join(COMPLETED, os.path.splitext(os.path.basename(path))[0] + ".txt")


def recognise_into_completed(path):
    text = recognise(path)
    partial = output_of(path) + ".part"
    with open(partial, "w") as f:
        f.write(text)
    os.replace(partial, output_of(path))


def submit(path):
    """Recognises path in the background into completed/BASENAME.txt."""
    if os.path.exists(output_of(path)):
        os.remove(output_of(path))
    threading.Thread(target=recognise_into_completed, args=(path,), daemon=True).start()


def to_xml(root, value):
    if isinstance(value, list):  # ArrayOfX holds X elements
        inner = "".join(to_xml(root[len("ArrayOf"):], v) for v in value)
    elif isinstance(value, dict):
        inner = "".join(to_xml(k, v) for k, v in value.items())
    else:
        inner = escape(str(value))
    return "<%s>%s</%s>" % (root, inner, root)


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def reply(self, root, value):
        """XML when the Accept header asks for it, else JSON."""
        if "xml" in self.headers.get("Accept", "").lower():
            self.send(200, to_xml(root, value).encode(), "application/xml; charset=utf-8")
        else:
            self.send(200, json.dumps(value).encode(), "application/json; charset=utf-8")

    def posted_file(self):
        """The first file of a multipart/form-data post: saved in the work folder, its path returned."""
        body = self.rfile.read(int(self.headers["Content-Length"]))
        head = b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n"
        message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(head + body)
        for part in message.iter_parts():
            name = part.get_param("filename", header="content-disposition")
            if name:
                path = os.path.join(WORK, os.path.basename(name.strip('"')))
                with open(path, "wb") as f:
                    f.write(part.get_payload(decode=True))
                return path
        raise ValueError("no file posted")

    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        path = url.path.lower()
        if path == "/dmservice/api/listfiles":
            self.reply("ArrayOfListFilesResult", [{"fileName": n} for n in sorted(os.listdir(DM))])
        elif path == "/dmservice/api/downloadfile":
            stored = os.path.join(DM, os.path.basename(query.get("filename", "")))
            if not os.path.isfile(stored):
                return self.send(404, b"File not found", "text/plain")
            with open(stored, "rb") as f:
                self.send(200, f.read(), "application/octet-stream")
        elif path == "/ocrservice/api/getprocessedfile":
            result = os.path.join(COMPLETED, os.path.basename(query.get("filename", "")))
            ready = os.path.isfile(result)
            data = open(result).read() if ready else None
            self.reply("GetFileResult", {"_fileName": query.get("filename"), "_fileReady": ready, "_fileData": data})
        else:
            self.send(404, b"Not found", "text/plain")

    def do_POST(self):
        path = urlparse(self.path).path.lower()
        if path == "/ocrservice/api/processfile":
            posted = self.posted_file()
            self.reply("GetFileResult", {"_fileName": os.path.basename(posted), "_fileReady": True,
                                         "_fileData": recognise(posted)})
        elif path == "/ocrservice/api/processfileasync":
            posted = self.posted_file()
            submit(posted)
            self.reply("ProcessResponse", {"_inputFile": os.path.basename(posted),
                                           "_inputFileLength": str(os.path.getsize(posted)),
                                           "_outputFilePath": "completed/" + os.path.basename(output_of(posted))})
        elif path == "/parserservice/api/readform":
            with open(self.posted_file()) as f:
                fields = dict(line.split(":", 1) for line in f if ":" in line)
            self.reply("Form", {k.strip(): v.strip() for k, v in fields.items()})
        elif path == "/apitest/apitest/fileupload":
            posted = self.posted_file()
            self.reply("FileUploadResult", {"_localFilePath": posted, "_fileName": os.path.basename(posted),
                                            "_fileLength": os.path.getsize(posted)})
        else:
            self.send(404, b"Not found", "text/plain")


class SortedFS(AbstractedFS):
    def listdir(self, path):
        return sorted(super().listdir(path))


class ProcessingFTPHandler(FTPHandler):
    abstracted_fs = SortedFS

    def on_file_received(self, file):
        if os.path.dirname(file) == WORK:
            submit(file)


def main():
    shutil.rmtree(WORK, ignore_errors=True)
    os.makedirs(COMPLETED)

    authorizer = DummyAuthorizer()
    authorizer.add_user("ftp_dm", "ftp_dm_password", DM, perm="elr")
    authorizer.add_user("ftp_w001", "ftp_w001_password", WORK, perm="elradfmw")
    authorizer.add_user("ftpuser", "<password>", DM, perm="el")
    ProcessingFTPHandler.authorizer = authorizer
    ftp = FTPServer(("127.0.0.1", 21), ProcessingFTPHandler)
    threading.Thread(target=ftp.serve_forever, daemon=True).start()

    ThreadingHTTPServer(("127.0.0.1", 80), Handler).serve_forever()


if __name__ == "__main__":
    main()
