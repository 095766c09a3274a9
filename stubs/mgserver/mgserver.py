#!/usr/bin/env python3
"""Stand-in for the MG server, the store's management server, which can't be had here.

A small XML-RPC server on 127.0.0.1 that serves a data folder: files, the article and client
files (plain text, one record a line, the first line naming the fields in field-number order)
and the field names. It is also the licence server, and as such always refuses the licence.

    python3 mgserver.py PORT DATA_FOLDER USER PASSWORD
"""
import fnmatch
import hashlib
import os
import re
import socketserver
import sys
from xmlrpc.client import Binary, Fault
from xmlrpc.server import SimpleXMLRPCServer

VERSION = "1.0.0"


class Server(socketserver.ThreadingMixIn, SimpleXMLRPCServer):
    daemon_threads = True


def main():
    port, data, user, password = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
    # The client sends the MD5 of the password, or nothing for an empty password.
    digest = hashlib.md5(password.encode()).hexdigest() if password else ""

    def checked(function):
        def call(login, encrypted, *args):
            if login != user or encrypted != digest:
                raise Fault(3, "UTILISATEUR OU MOT DE PASSE INCORRECT")
            return function(*args)
        return call

    def text(value):
        return value.data.decode("latin-1") if isinstance(value, Binary) else str(value)

    def find(name):
        """The file of the data folder that a backslash path names, matched case-insensitively."""
        path = data
        for part in re.split(r"[\\/]", name):
            if not part:
                continue
            if not os.path.isdir(path):
                return None
            match = [e for e in os.listdir(path) if e.lower() == part.lower()]
            if not match:
                return None
            path = os.path.join(path, match[0])
        return path

    def table(name):
        with open(find(name), encoding="utf-8") as f:
            lines = [line.rstrip("\r\n") for line in f if line.strip()]
        fields = lines[0].split(";")
        return fields, [dict(zip(fields, line.split(";"))) for line in lines[1:]]

    def version():
        return VERSION

    def init_pda(device, module):
        return 0

    def file_get(name):
        path = find(text(name))
        if path is None or not os.path.isfile(path):
            raise Fault(1, "FICHIER %s INTROUVABLE" % text(name))
        with open(path, "rb") as f:
            return Binary(f.read())

    def file_exist(pattern, kind):
        folder, _, mask = text(pattern).replace("/", "\\").rpartition("\\")
        path = find(folder)
        names = sorted(os.listdir(path)) if path and os.path.isdir(path) else []
        found = ["%s;%d" % (n, os.path.getsize(os.path.join(path, n))) for n in names
                 if os.path.isfile(os.path.join(path, n)) and fnmatch.fnmatch(n.lower(), mask.lower())]
        return Binary("".join(line + "\r\n" for line in found).encode("utf-8"))

    def file_send(name, content, mode):
        path = find(text(name)) or os.path.join(data, *re.split(r"[\\/]", text(name)))
        if mode == 2:
            with open(path, "a", encoding="utf-8") as f:
                f.write(text(content) + "\n")
        else:
            with open(path, "wb") as f:
                f.write(content.data if isinstance(content, Binary) else str(content).encode())
        return 0

    def labels(xml):
        return {"Article": table("ARTICLES.TXT")[0], "Client": table("CLIENTS.TXT")[0]}

    def reader(name):
        def read(parameters, wanted, start, count, condition, kind):
            fields, records = table(name)
            condition, wanted = text(condition), text(wanted)
            number, _, value = condition.partition("=")
            field = fields[int(number) - 1]
            if value.endswith(" "):
                chosen = [r for r in records if r.get(field, "") == value[:-1]]
            else:
                chosen = [r for r in records if r.get(field, "").startswith(value.rstrip("*"))]
            chosen = chosen[start:start + count] if count > 0 else chosen[start:]
            if not chosen:
                raise Fault(2, "AUCUN ELEMENT SELECTIONNE")
            lines = [wanted]
            if wanted.strip() == "EXP_TEXTE":
                for record in chosen:
                    extra = [t for t in record.get("EXP_TEXTE", "").split("|") if t]
                    lines += ["%-18s;%02d;%s" % (record[fields[0]], n + 1, t) for n, t in enumerate(extra)]
            else:
                tokens = re.findall(r"\[[^\]]*\]", wanted)
                for record in chosen:
                    line = ""
                    for token in tokens:
                        key = token[1:-1]
                        key = (key[:-5] if key.endswith(".asci") else key).rstrip(".")
                        line += record.get(key, "")[:len(token)].ljust(len(token))
                    lines.append(line)
            return Binary("".join(line + "\r" for line in lines).encode("utf-8"))
        return read

    server = Server(("127.0.0.1", port), logRequests=False, allow_none=True)
    for method, function in [("mg.version", version), ("init.pda", init_pda), ("file.get", file_get),
                             ("file.exist", file_exist), ("file.send", file_send), ("mg.labels", labels),
                             ("article.read", reader("ARTICLES.TXT")), ("client.read", reader("CLIENTS.TXT"))]:
        server.register_function(checked(function), method)
    print("MG server stand-in on 127.0.0.1:%d serving %s" % (port, data), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
