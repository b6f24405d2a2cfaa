// Plain stand-in for the maker's ad server: serves a folder on a port (8085 and its www/ folder unless given).
// "/" (whatever the query) gets the folder's ad.json, "/upload/reklamlar/NAME" the file NAME, anything else 404.
// The game reaches it as a proxy, so requests name the maker's host: the prefix takes any host.
using System.Net;

var port = args.Length > 0 ? args[0] : "8085";
var folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "www");
var listener = new HttpListener();
listener.Prefixes.Add($"http://+:{port}/");
listener.Start();
Console.WriteLine($"ad server on port {port}, serving {folder}");
while (true)
{
    var context = listener.GetContext();
    var path = context.Request.Url.AbsolutePath;
    var name = path == "/" ? "ad.json" : path.StartsWith("/upload/reklamlar/") ? Path.GetFileName(path) : "";
    var file = Path.Combine(folder, name);
    var found = name != "" && File.Exists(file);
    Console.WriteLine($"{context.Request.Url} -> {(found ? 200 : 404)}");
    if (found) context.Response.OutputStream.Write(File.ReadAllBytes(file));
    else context.Response.StatusCode = 404;
    context.Response.Close();
}
