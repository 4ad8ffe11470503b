#!/usr/bin/env python3
"""Stand-in for the maker's update / error-report / licence SOAP web service.

The program's generated WCF client (src/EvriVio, contract EvriVio.MetaphorSoap, namespace
http://tempuri.org/, basicHttpBinding) calls three operations; this serves them over plain
SOAP 1.1 at http://127.0.0.1:8731/Metaphor.asmx:
  CheckForUpdates       "build|product" -> "OK" when the build is the latest one held in
                        metaphor_builds.txt for that product, otherwise that latest build.
  SendApplicationError  appends the report (application, error text) to a text file
                        (default stubs/error_reports.txt; --reports FILE to change) -> "OK".
  Work                  licence-key check: a licence server's stand-in, it refuses every key
                        ("---ILLEGALKEY---").
Start: python3 stubs/metaphor_service.py [--port 8731] [--reports FILE]
"""
import argparse
import datetime
import os
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"
TEMPURI = "http://tempuri.org/"


def load_builds(path):
    builds = {}
    with open(path, encoding="utf-8") as f:
        for line in f:
            parts = line.split("#", 1)[0].split()
            if len(parts) == 2:
                builds[parts[0].lower()] = parts[1]
    return builds


def build_key(build):
    """Dotted numbers compare as numbers ("1.10.0" > "1.9.2"); anything else as text."""
    parts = build.strip().split(".")
    if all(p.isdigit() for p in parts):
        return (0, tuple(int(p) for p in parts))
    return (1, build.strip().lower())


def check_for_updates(product_version):
    build, _, product = product_version.partition("|")
    latest = load_builds(os.path.join(HERE, "metaphor_builds.txt")).get(product.strip().lower())
    if latest is None or build_key(build) >= build_key(latest):
        return "OK"  # current, or a product this service has no newer build of
    return latest


def send_application_error(app, error_data):
    with open(REPORTS, "a", encoding="utf-8") as f:
        f.write("=== %s  application: %s\n" % (datetime.datetime.now().isoformat(sep=" ", timespec="seconds"), app))
        # The program separates the lines of its report with '|'.
        f.write(error_data.replace("|", "\n").rstrip("\n") + "\n\n")
    return "OK"


# operation -> (parameters in order, handler)
OPERATIONS = {
    "CheckForUpdates": (["strProductVersion"], check_for_updates),
    "SendApplicationError": (["strApp", "strErrorData"], send_application_error),
    "Work": (["strFood"], lambda key: "---ILLEGALKEY---"),
}


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s'
            '</soap:Body></soap:Envelope>' % (SOAP_NS, body)).encode("utf-8")


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            if self.path.split("?")[0].lower() != "/metaphor.asmx":
                raise LookupError("No service at " + self.path)
            request = ET.fromstring(data).find("{%s}Body" % SOAP_NS)[0]
            name = request.tag.replace("{%s}" % TEMPURI, "")
            if name not in OPERATIONS:
                raise LookupError("Unknown operation " + name)
            params, handler = OPERATIONS[name]
            args = [request.findtext("{%s}%s" % (TEMPURI, p)) or "" for p in params]
            result = handler(*args)
            body = '<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>' % (
                name, TEMPURI, name, escape(result), name, name)
            self.reply(200, envelope(body))
        except Exception as ex:
            fault = '<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>' % escape(str(ex))
            self.reply(500, envelope(fault))

    def reply(self, status, payload):
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8731)
    parser.add_argument("--reports", default=os.path.join(HERE, "error_reports.txt"))
    options = parser.parse_args()
    REPORTS = options.reports
    ThreadingHTTPServer(("127.0.0.1", options.port), Handler).serve_forever()
