#!/usr/bin/env python3
"""Stand-in for the service-desk API server that HaloClient talks to.

A small working replacement, not the real product: it issues tokens for the client id and secret
held in its data file and answers the REST calls that HaloClient makes from that one JSON file,
which it loads at its start and writes back after each change (runs and tests use a copy).

Usage: server.py PORT DATAFILE   (listens on 127.0.0.1:PORT)
"""
import json
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

# API path -> (table in the data file, key of the list in a paged answer or None for a plain list)
TABLES = {
    "client": ("clients", "clients"),
    "item": ("items", "items"),
    "invoice": ("invoices", "invoices"),
    "supplier": ("suppliers", "suppliers"),
    "site": ("sites", None),
    "purchaseorder": ("purchaseorders", None),
    "lookup": ("lookups", None),
    "assetgroup": ("assetgroups", None),
    "tax": ("taxes", None),
    "invoicepayment": ("payments", "payments"),
}
UNAUTHENTICATED = {"authinfo", "instanceinfo"}


class Store:
    def __init__(self, path):
        self.path = path
        self.lock = threading.Lock()
        with open(path, encoding="utf-8") as f:
            self.data = json.load(f)
        self.tokens = set()

    def table(self, name):
        return self.data.setdefault(name, [])

    def save(self):
        with open(self.path, "w", encoding="utf-8") as f:
            json.dump(self.data, f, indent=2)

    def upsert(self, name, record):
        """Updates the record with a known id with the fields given, else adds it with the next id."""
        with self.lock:
            if name == "control":
                self.data.setdefault("control", {}).update(record)
                self.save()
                return self.data["control"]
            rows = self.table(TABLES[name][0])
            found = next((r for r in rows if record.get("id") and r.get("id") == record["id"]), None)
            if found is None:
                found = {}
                rows.append(found)
                record["id"] = max((r.get("id") or 0 for r in rows), default=0) + 1
            found.update(record)
            self.save()
            return found


def flag(query, name, default):
    value = query.get(name, [None])[-1]
    return default if value is None else value.lower() == "true"


def invoice_filter(query):
    """notpostedonly leaves out posted invoices; bills (with a purchase order) and invoices are split."""
    not_posted = flag(query, "notpostedonly", False)
    bills, invoices = flag(query, "includepoinvoices", False), flag(query, "includeinvoices", True)

    def keep(inv):
        if not_posted and inv.get("posted"):
            return False
        return bills if inv.get("purchaseorder_id") else invoices
    return keep


class Handler(BaseHTTPRequestHandler):
    store = None

    def log_message(self, fmt, *args):
        pass

    def answer(self, status, body):
        raw = json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)

    def route(self):
        url = urlsplit(self.path)
        parts = [p for p in url.path.split("/") if p]
        query = parse_qs(url.query)
        if parts[:1] == ["auth"]:
            return parts[1:], query, True
        if parts[:1] != ["api"] or len(parts) < 2:
            return None, query, False
        parts = parts[1:]
        if parts[0].lower() not in UNAUTHENTICATED:
            token = self.headers.get("Authorization", "")[len("Bearer "):]
            if token not in self.store.tokens:
                self.answer(401, {"errorDescription": "A valid access token is required"})
                return None, query, True
        return parts, query, False

    def do_GET(self):
        parts, query, handled = self.route()
        if parts is None:
            return handled or self.answer(404, {"errorDescription": "Not found"})
        name, data = parts[0].lower(), self.store.data
        if name == "authinfo":
            host, port = self.server.server_address[:2]
            return self.answer(200, {"auth_url": "http://%s:%d/auth" % (host, port), "tenant_id": data["auth"].get("tenant_id", "")})
        if name in ("instanceinfo", "control"):
            return self.answer(200, data.get(name, {}))
        if name not in TABLES:
            return self.answer(404, {"errorDescription": "Not found"})
        table, list_key = TABLES[name]
        with self.store.lock:
            rows = [dict(r) for r in self.store.table(table)]
        if len(parts) > 1:
            match = next((r for r in rows if str(r.get("id")) == parts[1]), None)
            return self.answer(200, match) if match else self.answer(404, {"errorDescription": "%s %s not found" % (name, parts[1])})
        if name == "lookup" and "lookupid" in query:
            rows = [r for r in rows if str(r.get("lookupid")) == query["lookupid"][-1]]
        if name == "invoice":
            rows = [r for r in rows if invoice_filter(query)(r)]
            if not flag(query, "includelines", False):
                for r in rows:
                    r.pop("lines", None)
        order = query.get("order", ["id"])[-1]
        rows.sort(key=lambda r: (r.get(order) is None, str(r.get(order, "")).lower()))
        if list_key is None:
            return self.answer(200, rows)
        size = int(query.get("page_size", ["50"])[-1])
        page = int(query.get("page_no", ["1"])[-1])
        self.answer(200, {"page_no": page, "page_size": size, "record_count": len(rows), list_key: rows[(page - 1) * size:page * size]})

    def do_POST(self):
        parts, query, handled = self.route()
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if handled and parts == ["token"]:
            form = parse_qs(body)
            auth = self.store.data["auth"]
            if (form.get("grant_type") == ["client_credentials"] and form.get("client_id") == [auth["client_id"]]
                    and form.get("client_secret") == [auth["client_secret"]]):
                token = uuid.uuid4().hex
                self.store.tokens.add(token)
                return self.answer(200, {"access_token": token, "token_type": "Bearer", "expires_in": 3600})
            return self.answer(401, {"errorDescription": "Invalid client id or secret"})
        if parts is None:
            return handled or self.answer(404, {"errorDescription": "Not found"})
        name = parts[0].lower()
        if name not in TABLES and name != "control":
            return self.answer(404, {"errorDescription": "Not found"})
        records = json.loads(body)
        if not isinstance(records, list) or len(records) != 1:
            return self.answer(400, {"errorDescription": "Expected an array of one record"})
        self.answer(201, self.store.upsert(name, records[0]))


def main():
    port, path = int(sys.argv[1]), sys.argv[2]
    Handler.store = Store(path)
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()


if __name__ == "__main__":
    main()
