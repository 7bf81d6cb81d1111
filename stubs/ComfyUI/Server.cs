// Stand-in for the ComfyUI server, the local AI engine that C:\AI_Engine\run.bat starts for the AI generator: an HTTP
// and WebSocket server on 127.0.0.1:8188 (loopback only) that runs the workflows posted to it without any model.
// POST /prompt reads the workflow, checks its links and the images and models it loads, queues it and answers its prompt_id; the
// queue runs the nodes that the output nodes need, in the order of their links: a node with "steps" reports each step
// as a progress message over /ws, SaveImage writes a blank PNG and Hy3DExportMesh a blank OBJ with its material.mtl and
// material_0.png (placeholder art) into the output folder, under their filename_prefix. GET /history/<id> gives the
// outcome of a prompt run, GET /queue the prompts running and waiting, POST /interrupt stops the running prompt.
// Its folders are ComfyUI/input, ComfyUI/output and ComfyUI/models under its working directory, as in the engine's folder.
// It stops when the program that started it is gone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace ComfyUI
{
    public static class Server
    {
        const int Port = 8188;
        const int StepMilliseconds = 40;

        static readonly string inputFolder = Path.GetFullPath(Path.Combine("ComfyUI", "input"));
        static readonly string outputFolder = Path.GetFullPath(Path.Combine("ComfyUI", "output"));
        static readonly string modelsFolder = Path.GetFullPath(Path.Combine("ComfyUI", "models"));
        static readonly BlockingCollection<Prompt> queue = new BlockingCollection<Prompt>();
        static readonly ConcurrentDictionary<string, JsonObject> history = new ConcurrentDictionary<string, JsonObject>();
        static readonly ConcurrentDictionary<WebSocket, string> clients = new ConcurrentDictionary<WebSocket, string>();
        static Prompt running;
        static volatile bool interrupted;
        static int number;

        class Prompt
        {
            public string Id;
            public int Number;
            public JsonObject Nodes;
        }

        class Interrupted : Exception { }

        public static void Main()
        {
            Directory.CreateDirectory(inputFolder);
            Directory.CreateDirectory(outputFolder);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Prefixes.Add("http://localhost:" + Port + "/");
            listener.Start();
            // The message is ComfyUI's, but no page is served here: GET / gets 404, where ComfyUI
            // serves its web interface.
            Console.WriteLine("To see the GUI go to: http://127.0.0.1:" + Port);
            new Thread(Run) { IsBackground = true }.Start();
            new Thread(StopWithParent) { IsBackground = true }.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        static async Task Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            try
            {
                if (path == "/ws" && request.IsWebSocketRequest)
                {
                    await Connect(context);
                    return;
                }
                if (request.HttpMethod == "GET" && path == "/queue")
                {
                    Prompt now = running;
                    Answer(context, 200, new JsonObject
                    {
                        ["queue_running"] = new JsonArray(now == null ? new JsonNode[0] : new JsonNode[] { Entry(now) }),
                        ["queue_pending"] = new JsonArray(queue.Select(Entry).ToArray())
                    });
                }
                else if (request.HttpMethod == "GET" && path.StartsWith("/history/"))
                {
                    string id = path.Substring("/history/".Length);
                    JsonObject answer = new JsonObject();
                    if (history.TryGetValue(id, out JsonObject entry)) answer[id] = entry.DeepClone();
                    Answer(context, 200, answer);
                }
                else if (request.HttpMethod == "POST" && path == "/prompt")
                {
                    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    Queue(context, JsonNode.Parse(body) as JsonObject);
                }
                else if (request.HttpMethod == "POST" && path == "/interrupt")
                {
                    if (running != null) interrupted = true;
                    Answer(context, 200, null);
                }
                else Answer(context, 404, null);
            }
            catch (Exception e) when (e is System.Text.Json.JsonException || e is InvalidOperationException)
            {
                Answer(context, 400, Error("invalid_prompt", e.Message, new JsonObject()));
            }
        }

        static JsonNode Entry(Prompt prompt) => new JsonArray(prompt.Number, prompt.Id, prompt.Nodes.DeepClone());

        static void Answer(HttpListenerContext context, int status, JsonNode body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body?.ToJsonString() ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static JsonObject Error(string type, string message, JsonObject nodeErrors) =>
            new JsonObject { ["error"] = new JsonObject { ["type"] = type, ["message"] = message }, ["node_errors"] = nodeErrors };

        #region Prompts

        // Checks the workflow as ComfyUI does before queuing it: the nodes that the outputs need, their links and their images.
        static void Queue(HttpListenerContext context, JsonObject body)
        {
            if (!(body?["prompt"] is JsonObject nodes))
            {
                Answer(context, 400, Error("invalid_prompt", "No prompt provided", new JsonObject()));
                return;
            }
            // Only SaveImage and Hy3DExportMesh count as outputs here, whereas ComfyUI counts
            // every node whose class is marked as an output node.
            List<string> outputs = nodes.Where(n => IsOutput(n.Value)).Select(n => n.Key).ToList();
            if (outputs.Count == 0)
            {
                Answer(context, 400, Error("prompt_no_outputs", "Prompt has no outputs", new JsonObject()));
                return;
            }
            JsonObject nodeErrors = new JsonObject();
            foreach (string id in Needed(nodes, outputs))
            {
                JsonObject node = nodes[id] as JsonObject;
                // Only the links and the image, checkpoint and LoRA files are checked here;
                // ComfyUI also rejects an unknown class_type and any input that fails its node's
                // type or value checks.
                string message = !(node?["inputs"] is JsonObject inputs) || !(node["class_type"] is JsonValue) ? "Node has no class_type or inputs"
                    : inputs.Select(i => i.Value).OfType<JsonArray>().Any(link => link.Count != 2 || !nodes.ContainsKey(link[0].ToString())) ? "Input links to a node that does not exist"
                    : (string)node["class_type"] == "LoadImage" && !File.Exists(Path.Combine(inputFolder, (string)inputs["image"] ?? "")) ? "Invalid image file: " + inputs["image"]
                    : inputs["ckpt_name"] is JsonValue checkpoint && !File.Exists(Path.Combine(modelsFolder, "checkpoints", (string)checkpoint)) ? "Value not in list: ckpt_name: " + checkpoint
                    : inputs["lora_name"] is JsonValue lora && !File.Exists(Path.Combine(modelsFolder, "loras", (string)lora)) ? "Value not in list: lora_name: " + lora
                    : null;
                if (message != null) nodeErrors[id] = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = message }) };
            }
            if (nodeErrors.Count > 0)
            {
                Answer(context, 400, Error("prompt_outputs_failed_validation", "Prompt outputs failed validation", nodeErrors));
                return;
            }
            Prompt prompt = new Prompt { Id = Guid.NewGuid().ToString(), Number = Interlocked.Increment(ref number), Nodes = nodes };
            queue.Add(prompt);
            Answer(context, 200, new JsonObject { ["prompt_id"] = prompt.Id, ["number"] = prompt.Number, ["node_errors"] = new JsonObject() });
            SendStatus();
        }

        static bool IsOutput(JsonNode node) => (string)node?["class_type"] is "SaveImage" or "Hy3DExportMesh";

        // The nodes that the given ones need, each after the nodes it links to.
        static List<string> Needed(JsonObject nodes, IEnumerable<string> ids)
        {
            List<string> order = new List<string>();
            HashSet<string> seen = new HashSet<string>();
            void Visit(string id)
            {
                if (!seen.Add(id)) return;
                if (nodes[id]?["inputs"] is JsonObject inputs)
                    foreach (JsonArray link in inputs.Select(i => i.Value).OfType<JsonArray>())
                        if (link.Count == 2 && nodes.ContainsKey(link[0].ToString())) Visit(link[0].ToString());
                order.Add(id);
            }
            foreach (string id in ids) Visit(id);
            return order;
        }

        static void Run()
        {
            foreach (Prompt prompt in queue.GetConsumingEnumerable())
            {
                running = prompt;
                interrupted = false;
                JsonObject outputs = new JsonObject();
                string outcome = "success";
                Send(new JsonObject { ["type"] = "execution_start", ["data"] = new JsonObject { ["prompt_id"] = prompt.Id } });
                string current = null;
                try
                {
                    // Every needed node is run again for each prompt here, whereas ComfyUI reuses
                    // the cached outputs of nodes whose inputs have not changed since an earlier
                    // prompt.
                    foreach (string id in Needed(prompt.Nodes, prompt.Nodes.Where(n => IsOutput(n.Value)).Select(n => n.Key)))
                    {
                        current = id;
                        Send(new JsonObject { ["type"] = "executing", ["data"] = new JsonObject { ["node"] = id, ["prompt_id"] = prompt.Id } });
                        JsonObject output = Execute(prompt, id, prompt.Nodes[id].AsObject());
                        if (output == null) continue;
                        outputs[id] = output;
                        Send(new JsonObject { ["type"] = "executed", ["data"] = new JsonObject { ["node"] = id, ["output"] = output.DeepClone(), ["prompt_id"] = prompt.Id } });
                    }
                    Send(new JsonObject { ["type"] = "executing", ["data"] = new JsonObject { ["node"] = null, ["prompt_id"] = prompt.Id } });
                }
                catch (Interrupted)
                {
                    outcome = "error";
                    Send(new JsonObject { ["type"] = "execution_interrupted", ["data"] = new JsonObject { ["prompt_id"] = prompt.Id, ["node_id"] = current } });
                }
                catch (Exception e)
                {
                    outcome = "error";
                    Send(new JsonObject { ["type"] = "execution_error", ["data"] = new JsonObject { ["prompt_id"] = prompt.Id, ["node_id"] = current, ["exception_message"] = e.Message } });
                }
                // This status has no messages list, which ComfyUI's history keeps beside
                // status_str and completed.
                history[prompt.Id] = new JsonObject
                {
                    ["prompt"] = Entry(prompt),
                    ["outputs"] = outputs,
                    ["status"] = new JsonObject { ["status_str"] = outcome, ["completed"] = outcome == "success" }
                };
                running = null;
                SendStatus();
            }
        }

        // Runs one node: its steps take time and report progress; the save nodes write their files.
        static JsonObject Execute(Prompt prompt, string id, JsonObject node)
        {
            JsonObject inputs = node["inputs"].AsObject();
            if (inputs["steps"] is JsonValue steps)
            {
                int max = (int)steps;
                for (int value = 1; value <= max; value++)
                {
                    if (interrupted) throw new Interrupted();
                    Thread.Sleep(StepMilliseconds);
                    Send(new JsonObject { ["type"] = "progress", ["data"] = new JsonObject { ["value"] = value, ["max"] = max, ["prompt_id"] = prompt.Id, ["node"] = id } });
                }
            }
            if (interrupted) throw new Interrupted();
            string prefix = (string)inputs["filename_prefix"] ?? "ComfyUI";
            string folder = Path.Combine(outputFolder, Path.GetDirectoryName(prefix));
            Directory.CreateDirectory(folder);
            switch ((string)node["class_type"])
            {
                case "SaveImage":
                    (int width, int height) = Size(prompt, id);
                    string image = FileName(folder, Path.GetFileName(prefix), ".png");
                    WriteBlankPng(Path.Combine(folder, image), width, height);
                    return new JsonObject { ["images"] = new JsonArray(new JsonObject { ["filename"] = image, ["subfolder"] = Path.GetDirectoryName(prefix), ["type"] = "output" }) };
                case "Hy3DExportMesh":
                    string mesh = FileName(folder, Path.GetFileName(prefix), "." + ((string)inputs["file_format"] ?? "obj"));
                    WriteBlankObj(folder, mesh);
                    return new JsonObject { ["meshes"] = new JsonArray(new JsonObject { ["filename"] = mesh, ["subfolder"] = Path.GetDirectoryName(prefix), ["type"] = "output" }) };
                default:
                    return null;
            }
        }

        // The picture size that the workflow asks for upstream of a node (an empty latent image's), else 512 x 512.
        static (int, int) Size(Prompt prompt, string id)
        {
            JsonObject sized = Needed(prompt.Nodes, new[] { id }).Select(n => prompt.Nodes[n]["inputs"].AsObject())
                .LastOrDefault(inputs => inputs["width"] is JsonValue && inputs["height"] is JsonValue);
            return sized == null ? (512, 512) : ((int)sized["width"], (int)sized["height"]);
        }

        // ComfyUI's file names: <prefix>_<counter>_<extension>, the counter following the files already there.
        static string FileName(string folder, string prefix, string extension)
        {
            // The counter here is the number of matching files plus one, whereas ComfyUI takes the
            // highest counter already in the folder plus one, so the two differ once an earlier
            // file has been deleted.
            int counter = Directory.GetFiles(folder, prefix + "_*_" + extension).Length + 1;
            return $"{prefix}_{counter:D5}_{extension}";
        }

        static void WriteBlankPng(string path, int width, int height)
        {
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(Enumerable.Repeat((byte)255, width * height * 4).ToArray(), width, height, ColorComponents.RedGreenBlueAlpha, png);
            Write(path, png.ToArray());
        }

        // A unit cube textured with material_0, as a mesh exported with its material.
        static void WriteBlankObj(string folder, string name)
        {
            StringBuilder obj = new StringBuilder("mtllib material.mtl\no mesh\n");
            for (int v = 0; v < 8; v++) obj.Append($"v {(v & 1) - 0.5f} {((v >> 1) & 1) - 0.5f} {((v >> 2) & 1) - 0.5f}\n");
            obj.Append("vt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nusemtl material_0\n");
            foreach (int[] face in new[] { new[] { 1, 2, 4, 3 }, new[] { 5, 7, 8, 6 }, new[] { 1, 5, 6, 2 }, new[] { 3, 4, 8, 7 }, new[] { 1, 3, 7, 5 }, new[] { 2, 6, 8, 4 } })
                obj.Append($"f {face[0]}/1 {face[1]}/2 {face[2]}/3 {face[3]}/4\n");
            WriteBlankPng(Path.Combine(folder, "material_0.png"), 512, 512);
            Write(Path.Combine(folder, "material.mtl"), Encoding.UTF8.GetBytes("newmtl material_0\nKd 1 1 1\nmap_Kd material_0.png\n"));
            Write(Path.Combine(folder, name), Encoding.UTF8.GetBytes(obj.ToString()));
        }

        // A file appears whole: written under another name, then renamed, so that no one reads it half written.
        static void Write(string path, byte[] bytes)
        {
            File.WriteAllBytes(path + ".partial", bytes);
            File.Move(path + ".partial", path, true);
        }

        #endregion

        #region WebSocket

        // A client of /ws gets the queue's status at once, then every message of the prompts run, until it closes.
        static async Task Connect(HttpListenerContext context)
        {
            WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            string clientId = context.Request.QueryString["clientId"] ?? Guid.NewGuid().ToString("N");
            clients[socket] = clientId;
            Send(socket, Status(clientId));
            byte[] buffer = new byte[4096];
            try
            {
                while ((await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None)).MessageType != WebSocketMessageType.Close) { }
                lock (socket) socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
            }
            catch (Exception e) when (e is WebSocketException || e is AggregateException) { }
            clients.TryRemove(socket, out _);
            socket.Dispose();
        }

        static JsonObject Status(string clientId)
        {
            JsonObject data = new JsonObject { ["status"] = new JsonObject { ["exec_info"] = new JsonObject { ["queue_remaining"] = queue.Count + (running != null ? 1 : 0) } } };
            if (clientId != null) data["sid"] = clientId;
            return new JsonObject { ["type"] = "status", ["data"] = data };
        }

        static void SendStatus() => Send(Status(null));

        static void Send(JsonObject message)
        {
            foreach (WebSocket socket in clients.Keys) Send(socket, message);
        }

        static void Send(WebSocket socket, JsonObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
            try
            {
                lock (socket) socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
            catch (Exception e) when (e is WebSocketException || e is AggregateException || e is ObjectDisposedException) { clients.TryRemove(socket, out _); }
        }

        #endregion

        static void StopWithParent()
        {
            int parent = Parent();
            while (Parent() == parent) Thread.Sleep(1000);
            Environment.Exit(0);
        }

        // The parent process id, the fourth field of /proc/self/stat (after the command name in parentheses).
        static int Parent() => int.Parse(File.ReadAllText("/proc/self/stat").Split(')').Last().Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
    }
}
