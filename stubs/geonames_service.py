#!/usr/bin/env python3
"""Stand-in for the GeoNames XML web service (place search by name, by postal code, and the nearest
place to a point), answering from the places in places.csv, at http://127.0.0.1:8733/:
  search?q=TERM[&maxRows=N][&featureClass=P]   places whose name, state, country or country code
                                               hold every word of TERM (exact names first)
  postalCodeSearch?postalcode=CODE[&maxRows=N] places with that postal code
  findNearbyPlaceName?lat=LAT&lng=LNG[&radius=KM]  the nearest place within KM (default 300), with
                                               its distance in km
Replies in GeoNames' XML form; nothing found gives <status message="..." value="15"/>.
Start: python3 stubs/geonames_service.py [--port 8733]
"""
import argparse
import csv
import math
import os
import unicodedata
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape, quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))


def fold(text):
    text = unicodedata.normalize("NFKD", text.strip().lower())
    return "".join(c for c in text if not unicodedata.combining(c))


def load_places():
    with open(os.path.join(HERE, "places.csv"), encoding="utf-8") as f:
        places = list(csv.DictReader(line for line in f if not line.startswith("#")))
    for n, p in enumerate(places):
        p["geonameId"] = str(n + 1)
    return places


def distance_km(lat1, lng1, lat2, lng2):
    lat1, lng1, lat2, lng2 = map(math.radians, (lat1, lng1, lat2, lng2))
    h = math.sin((lat2 - lat1) / 2) ** 2 + math.cos(lat1) * math.cos(lat2) * math.sin((lng2 - lng1) / 2) ** 2
    return 6371.0 * 2 * math.asin(math.sqrt(min(1.0, h)))


def e(tag, value):
    return "<%s>%s</%s>" % (tag, escape(str(value)), tag)


def geoname(p, distance=None):
    return "<geoname>%s%s</geoname>" % ("".join(e(tag, p[key]) for tag, key in (
        ("toponymName", "name"), ("name", "name"), ("lat", "lat"), ("lng", "lng"), ("geonameId", "geonameId"),
        ("countryCode", "cc"), ("countryName", "country"), ("adminCode1", "admin1"), ("adminName1", "adminname"))),
        e("fcl", "P") + e("fcode", "PPL") + ("" if distance is None else e("distance", "%.5f" % distance))
        + "<timezone dstOffset=%s gmtOffset=%s>%s</timezone>" % (quoteattr(p["dst"]), quoteattr(p["gmt"]), escape(p["timezone"])))


def postal_code(p):
    return "<code>%s</code>" % "".join(e(tag, p[key]) for tag, key in (
        ("postalcode", "postal"), ("name", "name"), ("countryCode", "cc"), ("lat", "lat"), ("lng", "lng"),
        ("adminCode1", "admin1"), ("adminName1", "adminname")))


def answer(path, query):
    """The XML reply to one request."""
    def arg(name, default=""):
        return query.get(name, [default])[0]

    try:
        max_rows = int(arg("maxRows", "100"))
        places = load_places()
        if path == "/search":
            words = fold(arg("q")).replace(",", " ").split()
            if not words or arg("featureClass", "P").upper() != "P":
                found = []
            else:
                found = [p for p in places if all(w in fold(" ".join(
                    (p["name"], p["admin1"], p["adminname"], p["country"], p["cc"]))).split() for w in words)]
                found.sort(key=lambda p: fold(p["name"]) != " ".join(words))
            items = [geoname(p) for p in found]
        elif path == "/postalcodesearch":
            code = fold(arg("postalcode")).replace(" ", "")
            items = [postal_code(p) for p in places if code and fold(p["postal"]).replace(" ", "") == code]
        elif path == "/findnearbyplacename":
            lat, lng = float(arg("lat")), float(arg("lng"))
            radius = float(arg("radius", "300"))
            near = sorted((distance_km(lat, lng, float(p["lat"]), float(p["lng"])), p) for p in places)
            items = [geoname(p, d) for d, p in near[:1] if d <= radius]
        else:
            return None
    except ValueError as ex:
        return '<geonames><status message=%s value="14"/></geonames>' % quoteattr("invalid parameter: %s" % ex)
    if not items:
        return '<geonames><status message="no result found" value="15"/></geonames>'
    return "<geonames>%s%s</geonames>" % (e("totalResultsCount", len(items)), "".join(items[:max_rows]))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        parts = urlsplit(self.path)
        xml = answer(parts.path.lower(), parse_qs(parts.query))
        status = 200 if xml is not None else 404
        payload = ('<?xml version="1.0" encoding="UTF-8" standalone="no"?>%s' % (
            xml if xml is not None else '<geonames><status message="no such service" value="11"/></geonames>')).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/xml;charset=UTF-8")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8733)
    ThreadingHTTPServer(("127.0.0.1", parser.parse_args().port), Handler).serve_forever()
