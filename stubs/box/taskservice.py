#!/usr/bin/env python3
# Plain stand-in for the box's download-task service (a device): listens on 127.0.0.1:7888 and answers
# galroTia's TaskSocket requests (codes 16, 610, 611, 612). Tasks are kept in memory; one worker really
# downloads each task's URL over HTTP into FOLDER/download, the folder stubs/box/run serves over WebDAV
# (the box's "/mnt/sda1" is FOLDER). Downloads go at most RATE bytes per one-second step.
# Usage: python3 stubs/box/taskservice.py FOLDER          (started by stubs/box/run)
import os
import socketserver
import sys
import threading
import time
import urllib.error
import urllib.request
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape

DISK = "/mnt/sda1"
DOWNLOAD = DISK + "/download"
RATE = 256 * 1024
# Error codes of the client's ERRORLIST.xml
NOT_CONNECT, PARTIAL, HTTP_ERROR, WRITE_ERROR, TIMEDOUT, RECV_ERROR = 7, 18, 22, 23, 28, 56

folder = os.path.abspath(sys.argv[1])
tasks = {}  # id -> dict(url, location, filename, state, size, total, code)
lock = threading.Condition()
snap = 1
next_id = 1


def changed():
    global snap
    snap += 1
    lock.notify_all()


def local_path(task):
    return os.path.join(folder, task["location"][len(DISK):].lstrip("/"), task["filename"])


def download(tid, task):
    """Fetches the task's URL; returns an error code, or 0 when done, or None when paused or deleted."""
    try:
        response = urllib.request.urlopen(task["url"], timeout=30)
    except urllib.error.HTTPError:
        return HTTP_ERROR
    except urllib.error.URLError as e:
        return TIMEDOUT if "timed out" in str(e.reason) else NOT_CONNECT
    except Exception:
        return NOT_CONNECT
    with response:
        length = response.headers.get("Content-Length")
        if length and int(length) != task["total"]:
            with lock:
                task["total"] = int(length)
                changed()
        path = local_path(task)
        try:
            out = open(path, "wb")
        except OSError:
            return WRITE_ERROR
        with out:
            while True:
                with lock:
                    if tasks.get(tid) is not task or task["state"] != 3:
                        return None
                try:
                    data = response.read(RATE)
                except Exception:
                    return RECV_ERROR
                if not data:
                    break
                try:
                    out.write(data)
                    out.flush()
                except OSError:
                    return WRITE_ERROR
                with lock:
                    task["size"] += len(data)
                time.sleep(1)
    if length and task["size"] != int(length):
        return PARTIAL
    return 0


def worker():
    while True:
        with lock:
            waiting = [i for i in sorted(tasks) if tasks[i]["state"] == 1]
            if not waiting:
                lock.wait()
                continue
            tid = waiting[0]
            task = tasks[tid]
            task.update(state=3, size=0, code=None)
            changed()
        code = download(tid, task)
        with lock:
            if code is not None and tasks.get(tid) is task and task["state"] == 3:
                if code == 0:
                    task["state"] = 4
                    if not task["total"]:
                        task["total"] = task["size"]
                else:
                    task.update(state=5, code=code)
                changed()


def task_xml(tid, children):
    return '<TASK id="%d">%s</TASK>' % (tid, "".join(children))


def field(name, value, attrs=""):
    return "<%s%s>%s</%s>" % (name, attrs, escape(str(value)), name)


def answer(req):
    global next_id
    code = req.get("code")
    head = '<?xml version="1.0" encoding="utf-8"?><CMD_RES code="%s" index="%s" res="%%s"' % (code, req.get("index"))
    with lock:
        if code == "16":
            return head % 0 + ">" + field("DOC", DOWNLOAD) + "</CMD_RES>"
        if code == "611":
            url = req.findtext("URL", "").strip()
            size = req.find("URL").get("size", "") if url else ""
            location = req.findtext("LOCATION", "").strip()
            filename = req.findtext("FILENAME", "").strip()
            if not url or not filename or not location.startswith(DISK) or "/" in filename:
                return head % 1 + "/>"
            tid = next_id
            next_id += 1
            tasks[tid] = dict(url=url, location=location, filename=filename, state=1, size=0,
                              total=int(size) if size.isdigit() else 0, code=None)
            changed()
            return head % 0 + ">" + field("TASKID", tid) + "</CMD_RES>"
        if code == "610":
            tid = int(req.findtext("TASKID", "255"))
            if req.findtext("PROPS", "").strip() == "106":
                task = tasks.get(tid)
                if task is None:
                    return head % 1 + "/>"
                return head % 0 + ">" + task_xml(tid, [field("LOCATION", task["location"]), field("STATE", task["state"]),
                                                       field("SIZE", task["size"]), field("TOTAL_SIZE", task["total"])]) + "</CMD_RES>"
            rows = []
            for i in sorted(tasks):
                task = tasks[i]
                attrs = ' code="%d"' % task["code"] if task["code"] else ""
                rows.append(task_xml(i, [field("LOCATION", task["location"]), field("FILENAME", task["filename"]),
                                         field("STATE", task["state"], attrs), field("SIZE", task["size"]),
                                         field("TOTAL_SIZE", task["total"])]))
            return head % 0 + ">" + "".join(rows) + "</CMD_RES>"
        if code == "612":
            action = req.findtext("ACTION", "").strip()
            tid = int(req.findtext("TASKID", "0"))
            if action == "INQUIRY":
                return head % 0 + ">" + field("SNAP", snap) + "</CMD_RES>"
            task = tasks.get(tid)
            if task is None:
                return head % 1 + "/>"
            if action == "PAUSE" and task["state"] in (1, 3):
                task["state"] = 2
            elif action == "RESTART" and task["state"] in (2, 5):
                task.update(state=1, code=None)
            elif action == "DELETE":
                del tasks[tid]
                if task["state"] != 4 and os.path.isfile(local_path(task)):
                    os.remove(local_path(task))
            elif action not in ("PAUSE", "RESTART"):
                return head % 1 + "/>"
            changed()
            return head % 0 + "/>"
    return head % 1 + "/>"


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        data = b""
        while not data.endswith(b"</CMD_REQ>"):
            chunk = self.request.recv(65536)
            if not chunk:
                return
            data += chunk
        try:
            reply = answer(ET.fromstring(data))
        except (ET.ParseError, ValueError):
            return
        # The client takes a reply only when exactly one character follows its last '>'.
        self.request.sendall((reply + "\n").encode("utf-8"))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    os.makedirs(os.path.join(folder, DOWNLOAD[len(DISK):].lstrip("/")), exist_ok=True)
    threading.Thread(target=worker, daemon=True).start()
    Server(("127.0.0.1", 7888), Handler).serve_forever()
