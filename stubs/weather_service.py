#!/usr/bin/env python3
"""Stand-in for the outside weather feed that src/Controls/WeatherDocument.cs reads.

GET http://127.0.0.1:8732/widget/braverel/weather-data.asp?location=CODE[&metric=1] answers the
feed's XML (local, units, currentconditions, a seven-day forecast) for the place the location code
names, worked out from the place's climate in places.csv (season, hour of day, sun height) with a
day-to-day spread seeded by place and date, in imperial units or, with metric=1, metric units.
Location codes as the program builds them (WeatherLocation.APILocationCode): a US zip code,
"City, ST" for the US, "Region|CountryCode|AdminCode|City" elsewhere. An unknown place gets 404.
Start: python3 stubs/weather_service.py [--port 8732]
"""
import argparse
import csv
import datetime
import math
import os
import random
import unicodedata
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, urlsplit
from xml.sax.saxutils import escape, quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))
PATH = "/widget/braverel/weather-data.asp"
COMPASS = ["N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW"]
ICON_TEXT = {1: "Sunny", 2: "Mostly Sunny", 3: "Partly Sunny", 6: "Mostly Cloudy", 7: "Cloudy",
             12: "Showers", 13: "Mostly Cloudy w/ Showers", 15: "Thunderstorms", 18: "Rain", 19: "Flurries",
             22: "Snow", 23: "Mostly Cloudy w/ Snow", 33: "Clear", 34: "Mostly Clear", 35: "Partly Cloudy",
             38: "Mostly Cloudy", 40: "Mostly Cloudy w/ Showers", 44: "Mostly Cloudy w/ Flurries"}
NIGHT_ICON = {1: 33, 2: 34, 3: 35, 6: 38, 13: 40, 23: 44}


def fold(text):
    text = unicodedata.normalize("NFKD", text.strip().lower())
    return "".join(c for c in text if not unicodedata.combining(c))


def load_places():
    with open(os.path.join(HERE, "places.csv"), encoding="utf-8") as f:
        return list(csv.DictReader(line for line in f if not line.startswith("#")))


def find_place(code):
    code = code.strip()
    for p in load_places():
        if "|" in code:
            parts = code.split("|")
            if fold(parts[-1]) == fold(p["name"]) and parts[1].strip().upper() == p["cc"]:
                return p
        elif "," in code:
            city, state = code.split(",", 1)
            if p["cc"] == "US" and fold(city) == fold(p["name"]) and state.strip().upper() == p["admin1"]:
                return p
        elif p["cc"] == "US" and code == p["postal"]:
            return p
    return None


def local_now(place):
    try:
        from zoneinfo import ZoneInfo
        return datetime.datetime.now(ZoneInfo(place["timezone"]))
    except Exception:
        return datetime.datetime.now(datetime.timezone(datetime.timedelta(hours=float(place["gmt"]))))


def day_weather(place, date):
    """Mean, high and low (C), icon and wetness of a day at a place."""
    rnd = random.Random("%s|%s|%s" % (place["name"], place["cc"], date.isoformat()))
    season = math.cos(2 * math.pi * (date.timetuple().tm_yday - 200) / 365.0)
    if float(place["lat"]) < 0:
        season = -season
    wet = float(place["wet"])
    mean = float(place["tmean"]) + float(place["tamp"]) * season + rnd.uniform(-3, 3)
    rainy = rnd.random() < wet
    spread = 5 if rainy else 9
    if not rainy:
        icon = rnd.choice([1, 2, 3])
    elif mean < 1:
        icon = rnd.choice([19, 22, 23])
    else:
        icon = rnd.choice([6, 7, 12, 13, 15, 18])
    return mean, mean + spread / 2.0, mean - spread / 2.0, icon, rainy, rnd


def sun_elevation(place, now):
    """Height of the sun in degrees, from local solar time."""
    lat = math.radians(float(place["lat"]))
    utc = now.astimezone(datetime.timezone.utc)
    solar_hour = utc.hour + utc.minute / 60.0 + float(place["lng"]) / 15.0
    decl = math.radians(23.44 * math.sin(2 * math.pi * (284 + now.timetuple().tm_yday) / 365.0))
    hour_angle = math.radians((solar_hour - 12) * 15)
    return math.degrees(math.asin(math.sin(lat) * math.sin(decl) + math.cos(lat) * math.cos(decl) * math.cos(hour_angle)))


def weather_xml(place, metric, url):
    now = local_now(place)
    mean, high, low, icon, rainy, rnd = day_weather(place, now.date())
    temp = low + (high - low) * (1 + math.cos(2 * math.pi * (now.hour + now.minute / 60.0 - 15) / 24)) / 2
    humidity = min(100, int(35 + 45 * float(place["wet"]) + (20 if rainy else 0) + rnd.uniform(-5, 5)))
    a, b = 17.62, 243.12
    gamma = math.log(humidity / 100.0) + a * temp / (b + temp)
    dewpt = b * gamma / (a - gamma)
    wind = rnd.uniform(0, 30)  # km/h
    realfeel = temp + (humidity - 40) / 10.0 if temp >= 26 else (temp - wind / 5.0 if temp <= 10 else temp)
    pressure = 1013 + rnd.uniform(-12, 12) - (8 if rainy else 0)  # mb
    visibility = 4 if rainy else (10 if icon <= 3 else 7)  # km
    elevation = sun_elevation(place, now)
    daylight = elevation > -0.83
    uv = max(0.0, 12 * math.sin(math.radians(elevation))) * (0.5 if rainy else 1)
    uvtext = "Low" if uv < 3 else "Moderate" if uv < 6 else "High" if uv < 8 else "Very High" if uv < 11 else "Extreme"
    current_icon = icon if daylight else NIGHT_ICON.get(icon, icon)

    def t(c):
        return str(int(round(c if metric else c * 9 / 5.0 + 32)))

    def e(tag, value, attrs=""):
        return "<%s%s>%s</%s>" % (tag, attrs, escape(str(value)), tag)

    units = ("C", "KM", "KM/H", "MB", "MM") if metric else ("F", "MI", "MPH", "IN", "IN")
    days = []
    for n in range(1, 8):
        date = now.date() + datetime.timedelta(days=n - 1)
        _, d_high, d_low, d_icon, _, _ = day_weather(place, date)
        n_icon = NIGHT_ICON.get(d_icon, d_icon)
        days.append('<day number="%d" name="%s">%s<daytime>%s%s%s</daytime><nighttime>%s%s%s</nighttime></day>' % (
            n, date.strftime("%A"), e("obsdate", "%d/%d/%d" % (date.month, date.day, date.year)),
            e("weathericon", "%02d" % d_icon), e("weathertext", ICON_TEXT[d_icon]), e("hightemperature", t(d_high)),
            e("weathericon", "%02d" % n_icon), e("weathertext", ICON_TEXT[n_icon]), e("lowtemperature", t(d_low))))
    xml = ('<?xml version="1.0" encoding="us-ascii"?><adc_database xmlns="http://www.accuweather.com">'
           '<units>%s</units><local>%s</local><currentconditions daylight="%s">%s</currentconditions>'
           '<forecast>%s%s</forecast></adc_database>') % (
        "".join(e(tag, u) for tag, u in zip(("temp", "dist", "speed", "pres", "prec"), units)),
        e("city", place["name"]) + e("state", place["admin1"] if place["cc"] == "US" else place["country"])
        + e("lat", place["lat"]) + e("lon", place["lng"]) + e("time", now.strftime("%H:%M")),
        "True" if daylight else "False",
        e("url", url) + e("temperature", t(temp)) + e("realfeel", t(realfeel)) + e("dewpt", t(dewpt))
        + e("pres", "%.0f" % pressure if metric else "%.2f" % (pressure * 0.02953))
        + e("visibility", "%.0f" % (visibility if metric else visibility * 0.621))
        + e("winds", "%.0f" % (wind if metric else wind * 0.621), " dir=%s" % quoteattr(rnd.choice(COMPASS)))
        + e("humidity", "%d%%" % humidity) + e("weathericon", "%02d" % current_icon)
        + e("weathertext", ICON_TEXT[current_icon]) + e("uvindex", uvtext, ' index="%d"' % uv),
        e("url", url), "".join(days))
    return xml.encode("ascii", "xmlcharrefreplace")


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        parts = urlsplit(self.path)
        query = parse_qs(parts.query)
        code = query.get("location", [""])[0]
        place = find_place(code) if parts.path.lower() == PATH else None
        if place is None:
            self.reply(404, ('<?xml version="1.0"?><adc_database><failure>No weather for location %s</failure>'
                             '</adc_database>' % escape(code)).encode("ascii", "xmlcharrefreplace"))
            return
        metric = query.get("metric", ["0"])[0] == "1"
        url = "http://%s:%d%s?location=%s%s" % (self.server.server_address[0], self.server.server_address[1],
                                                  PATH, quote(code), "&metric=1" if metric else "")
        self.reply(200, weather_xml(place, metric, url))

    def reply(self, status, payload):
        self.send_response(status)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8732)
    ThreadingHTTPServer(("127.0.0.1", parser.parse_args().port), Handler).serve_forever()
