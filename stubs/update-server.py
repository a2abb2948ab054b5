# Stand-in for the update server: python3's http.server, reached through http_proxy. It answers CONNECT
# by taking the tunnel's TLS itself, with the certificate that stubs/start makes, then serves DIR's files.
# python3 update-server.py PORT CERT KEY DIR
import functools, http.server, ssl, sys

context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(sys.argv[2], sys.argv[3])

class Handler(http.server.SimpleHTTPRequestHandler):
	def do_CONNECT(self):
		self.send_response(200)
		self.end_headers()
		self.request = context.wrap_socket(self.connection, server_side=True)
		self.setup()
		self.close_connection = False

http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), functools.partial(Handler, directory=sys.argv[4])).serve_forever()
