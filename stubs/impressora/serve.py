# Substituto (stand-in) das impressoras do escritório: não é uma impressora, só serve as páginas
# web que ThreadEnvioLog lê (Brother MFC-8512DN e HP-M602), a partir desta pasta.
# Uso: python3 serve.py <porta>   (responde em 127.0.0.1, sempre como text/html, sem a query string)
import http.server
import os
import sys


class Pagina(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=os.path.dirname(os.path.abspath(__file__)), **kwargs)

    def guess_type(self, path):
        return "text/html"


http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Pagina).serve_forever()
