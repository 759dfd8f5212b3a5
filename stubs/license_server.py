# Stand-in for the licence server that CpsService talks to: it refuses every request.
# Usage: python3 stubs/license_server.py PORT (listens on 127.0.0.1 and prints each request).
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit


class Refusal(BaseHTTPRequestHandler):
    def do_GET(self):
        query = parse_qs(urlsplit(self.path).query)
        answer = "<processresult><result>false</result></processresult>" if query.get("activate") == ["1"] else "false"
        body = answer.encode()
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Refusal).serve_forever()
