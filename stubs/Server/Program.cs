// Replacement of the club's web service (the *.php scripts named in src/WebServiceURL.cs), for local
// runs and tests; not the real service.
// It serves POST (or GET) /mobile/app-service/<script>.php with url-encoded form fields, and the
// placeholder pictures under /images/. The data comes from seed.json beside the program and is kept
// in memory, fresh on every Start; every answer is computed from that data and the request.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Server;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = 5080;
        if (args.Length > 0 && !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: Server [port]");
            Environment.Exit(2);
        }

        MembersService service = MembersService.Start(port);
        Console.WriteLine($"web service replacement listening on http://127.0.0.1:{port}/");

        // Block until Ctrl+C or the process is asked to end (not on stdin: it runs in the background).
        var done = new ManualResetEventSlim(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => done.Set();
        done.Wait();

        service.Stop();
        Console.WriteLine("web service replacement stopped");
    }
}

/// <summary>One answer row: keys in the order they are written, values strings or null.</summary>
internal class Row : List<KeyValuePair<string, string>>
{
    public void Add(string key, string value) => Add(new KeyValuePair<string, string>(key, value));
}

public class MembersService
{
    const string ScriptPrefix = "/mobile/app-service/";

    // Tables by name ("members", "deals", ...); each record maps a key to a string or null.
    readonly Dictionary<string, List<Dictionary<string, string>>> tables;
    readonly object gate = new object();
    readonly HttpListener listener = new HttpListener();
    readonly string imageRoot;
    Task loop;
    volatile bool stopping;

    public int Port { get; }
    public string BaseAddress => $"http://127.0.0.1:{Port}/";

    MembersService(int port)
    {
        Port = port;
        imageRoot = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "images"));
        tables = LoadSeed(Path.Combine(AppContext.BaseDirectory, "seed.json"));
    }

    /// <summary>Loads fresh seed data, starts listening on 127.0.0.1:port and returns at once.</summary>
    public static MembersService Start(int port)
    {
        var service = new MembersService(port);
        service.listener.Prefixes.Add(service.BaseAddress);
        service.listener.Start();
        service.loop = Task.Run(service.AcceptLoop);
        return service;
    }

    /// <summary>Stops listening; the port can then be started again (with fresh data).</summary>
    public void Stop()
    {
        if (stopping) return;
        stopping = true;
        try { listener.Stop(); } catch (Exception) { }
        try { listener.Close(); } catch (Exception) { }
        try { loop?.Wait(2000); } catch (Exception) { }
    }

    static Dictionary<string, List<Dictionary<string, string>>> LoadSeed(string path)
    {
        var result = new Dictionary<string, List<Dictionary<string, string>>>();
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8));
        foreach (JsonProperty table in doc.RootElement.EnumerateObject())
        {
            var rows = new List<Dictionary<string, string>>();
            foreach (JsonElement item in table.Value.EnumerateArray())
            {
                var row = new Dictionary<string, string>();
                foreach (JsonProperty field in item.EnumerateObject())
                {
                    row[field.Name] = field.Value.ValueKind switch
                    {
                        JsonValueKind.Null => null,
                        JsonValueKind.String => field.Value.GetString(),
                        _ => field.Value.GetRawText(),
                    };
                }
                rows.Add(row);
            }
            result[table.Name] = rows;
        }
        return result;
    }

    // ---------------------------------------------------------------- HTTP

    async Task AcceptLoop()
    {
        while (!stopping)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                if (stopping || !listener.IsListening) break;
                continue;
            }
            _ = Task.Run(() => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        try
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            var fields = ParseForm(request.Url.Query.TrimStart('?'));
            if (request.HasEntityBody)
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                foreach (var pair in ParseForm(reader.ReadToEnd())) fields[pair.Key] = pair.Value;
            }
            Log($"{request.HttpMethod} {path} {FieldsText(fields)}");

            if (path.StartsWith(ScriptPrefix, StringComparison.Ordinal) && path.EndsWith(".php", StringComparison.Ordinal))
            {
                string script = path.Substring(ScriptPrefix.Length, path.Length - ScriptPrefix.Length - 4);
                string answer;
                lock (gate) answer = Answer(script, fields);
                if (answer == null)
                    NotFound(response, path);
                else
                    Send(response, 200, answer.StartsWith('[') ? "application/json; charset=utf-8" : "text/html; charset=utf-8",
                        Encoding.UTF8.GetBytes(answer));
            }
            else if (path.StartsWith("/images/", StringComparison.Ordinal))
            {
                string file = Path.GetFullPath(Path.Combine(imageRoot, path.Substring("/images/".Length)));
                if (file.StartsWith(imageRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file))
                    Send(response, 200, "image/png", File.ReadAllBytes(file));
                else
                    NotFound(response, path);
            }
            else
            {
                NotFound(response, path);
            }
        }
        catch (Exception e)
        {
            Log($"  error: {e.GetType().Name}: {e.Message}");
            try { Send(response, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("error")); } catch (Exception) { }
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    static void NotFound(HttpListenerResponse response, string path)
    {
        Log($"  404 {path}");
        Send(response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found"));
    }

    static Dictionary<string, string> ParseForm(string text)
    {
        var fields = new Dictionary<string, string>();
        foreach (string part in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = part.IndexOf('=');
            string key = Decode(eq < 0 ? part : part.Substring(0, eq));
            fields[key] = eq < 0 ? "" : Decode(part.Substring(eq + 1));
        }
        return fields;
    }

    static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

    static string FieldsText(Dictionary<string, string> fields) =>
        string.Join(" ", fields.Select(f => f.Key + "=" + (f.Key == "password" ? "***" : f.Value)));

    static void Log(string line) => Console.WriteLine(line);

    // ---------------------------------------------------------------- data helpers

    List<Dictionary<string, string>> Table(string name)
    {
        if (!tables.TryGetValue(name, out var rows)) tables[name] = rows = new List<Dictionary<string, string>>();
        return rows;
    }

    Dictionary<string, string> Find(string table, string key, string value) =>
        value == null ? null : Table(table).FirstOrDefault(r => V(r, key) == value);

    static string V(Dictionary<string, string> row, string key) =>
        row != null && row.TryGetValue(key, out string value) ? value : null;

    static string F(Dictionary<string, string> fields, string key) =>
        fields.TryGetValue(key, out string value) ? value.Trim() : "";

    static long Num(string s) => long.TryParse(s?.Trim(), out long n) ? n : 0;

    string NextId(string table, string key) =>
        (Table(table).Select(r => Num(V(r, key))).DefaultIfEmpty(0).Max() + 1).ToString();

    /// <summary>Records with id above idcuoi (0: from the start), at most soluong (0: all), by id.</summary>
    IEnumerable<Dictionary<string, string>> Page(string table, string key, Dictionary<string, string> fields)
    {
        long after = Num(F(fields, "idcuoi"));
        long count = Num(F(fields, "soluong"));
        var rows = Table(table).Where(r => Num(V(r, key)) > after).OrderBy(r => Num(V(r, key)));
        return count > 0 ? rows.Take((int)count) : rows;
    }

    static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    static string Json(IEnumerable<Row> rows)
    {
        using var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
        {
            writer.WriteStartArray();
            foreach (Row row in rows)
            {
                writer.WriteStartObject();
                foreach (var pair in row)
                {
                    if (pair.Value == null) writer.WriteNull(pair.Key);
                    else writer.WriteString(pair.Key, pair.Value);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    Row MemberRow(Dictionary<string, string> m) => new Row
    {
        { "IDACC", V(m, "IDACC") }, { "TenHienThi", V(m, "TenHienThi") },
        { "HoTen", V(m, "HoTen") }, { "Email", V(m, "Email") },
        { "Phone", V(m, "Phone") }, { "NgaySinh", V(m, "NgaySinh") },
        { "TGThamGia", V(m, "TGThamGia") }, { "LoaiTV", V(m, "LoaiTV") ?? "0" },
        { "IDChuoiShop", V(m, "IDChuoiShop") ?? "0" }, { "HinhAnhTV", V(m, "HinhAnhTV") },
        { "IDCLB", V(m, "IDCLB") ?? "0" }, { "CLB", V(Find("clubs", "IDNhom", V(m, "IDCLB")), "TenNhom") },
        { "ChucVu", V(m, "ChucVu") }, { "CongTy", V(m, "CongTy") },
        { "ThongTinTV", V(m, "ThongTinTV") },
    };

    Row DealRow(Dictionary<string, string> d)
    {
        string id = V(d, "IDUuDai");
        var shop = Find("shops", "IDShop", V(d, "IDShop"));
        return new Row
        {
            { "IDUuDai", id }, { "IDShop", V(d, "IDShop") },
            { "IDChuoiShop", V(shop, "IDChuoiShop") }, { "TenShop", V(shop, "TenShop") },
            { "TenUuDai", V(d, "TenUuDai") }, { "NoiDungChiTiet", V(d, "NoiDungChiTiet") },
            { "CodeLoai", V(d, "CodeLoai") }, { "TyLeChietKhau", V(d, "TyLeChietKhau") },
            { "TyLeChietKhauThem", V(d, "TyLeChietKhauThem") }, { "LogoTron", V(shop, "LogoTron") },
            { "HinhAnh", V(d, "HinhAnh") }, { "NoiDungChiaSe", V(d, "NoiDungChiaSe") },
            { "SoYKien", Table("comments").Count(c => V(c, "IDUuDai") == id).ToString() },
            { "SoLike", Table("likes").Count(l => V(l, "IDUuDai") == id).ToString() },
        };
    }

    bool Has(string table, string member, string idKey, string id) =>
        Table(table).Any(r => V(r, "IDACC") == member && V(r, idKey) == id);

    static string Flag(bool yes) => yes ? "1" : "-1";

    /// <summary>A row of the given keys of a record, in that order.</summary>
    static Row Pick(Dictionary<string, string> record, params string[] keys)
    {
        var row = new Row();
        foreach (string key in keys) row.Add(key, V(record, key));
        return row;
    }

    IEnumerable<Dictionary<string, string>> Bills(Func<Dictionary<string, string>, bool> which) =>
        Table("bills").Where(which).OrderBy(b => Num(V(b, "IDBill")));

    // ---------------------------------------------------------------- scripts

    /// <summary>The answer of one script, or null for an unknown script (404). Called under the lock.</summary>
    string Answer(string script, Dictionary<string, string> f)
    {
        switch (script)
        {
            case "checklogin":
                return CheckLogin(f);

            case "dulieuthanhvien":
            {
                var m = Find("members", "Username", F(f, "username"));
                return Json(m == null ? new Row[0] : new[] { MemberRow(m) });
            }

            case "dangkytaikhoan":
                return Register(f);

            case "resetacc":
            {
                var m = Table("members").FirstOrDefault(r => V(r, "Username") == F(f, "username") && V(r, "Phone") == F(f, "dienthoat"));
                if (m == null || F(f, "username") == "") return "-1";
                m["Password"] = Random.Shared.Next(100000, 1000000).ToString();
                Log($"  new password for {V(m, "Username")} ({V(m, "Email")}): {m["Password"]}");
                return "reset";
            }

            case "theuudai":
                return Json(Page("deals", "IDUuDai", f).Select(DealRow));

            case "checkuudai":
                return Flag(Has("uses", F(f, "username"), "IDUuDai", F(f, "iduudai")));

            case "checklike":
                return Flag(Has("likes", F(f, "username"), "IDUuDai", F(f, "iduudai")));

            case "dangkysudung":
                return UseDeal(F(f, "username"), F(f, "theuudai"));

            case "uathich":
                if (!Has("likes", F(f, "username"), "IDUuDai", F(f, "iduudai")))
                {
                    Table("likes").Add(new Dictionary<string, string> { ["IDACC"] = F(f, "username"), ["IDUuDai"] = F(f, "iduudai") });
                    Log($"  like: member {F(f, "username")} likes deal {F(f, "iduudai")}");
                }
                return "1";

            case "thedadk":
            {
                var used = Table("uses").Where(u => V(u, "IDACC") == F(f, "username")).Select(u => V(u, "IDUuDai")).ToHashSet();
                return Json(Table("deals").Where(d => used.Contains(V(d, "IDUuDai"))).OrderBy(d => Num(V(d, "IDUuDai"))).Select(DealRow));
            }

            case "thechothanhtoan":
                return Json(Bills(b => V(b, "IDChuoiShop") == F(f, "idshop") && V(b, "TrangThai") == "0").Select(b => new Row
                {
                    { "IDBill", V(b, "IDBill") }, { "IDACC", V(b, "IDACC") },
                    { "TenHienThi", V(Find("members", "IDACC", V(b, "IDACC")), "TenHienThi") },
                    { "IDUuDai", V(b, "IDUuDai") }, { "TenUuDai", V(Find("deals", "IDUuDai", V(b, "IDUuDai")), "TenUuDai") },
                    { "IDChuoiShop", V(b, "IDChuoiShop") }, { "HangUuDai", V(b, "HangUuDai") },
                    { "TyLeChietKhau", V(b, "TyLeChietKhau") },
                }));

            case "billmoi":
                return PayBill(f);

            case "billchuoishop":
                return Json(Bills(b => V(b, "IDChuoiShop") == F(f, "idchuoishop") && V(b, "TrangThai") == "1").Select(b => new Row
                {
                    { "IDBill", V(b, "IDBill") }, { "TenHienThi", V(Find("members", "IDACC", V(b, "IDACC")), "TenHienThi") },
                    { "ThoiGian", V(b, "ThoiGian") }, { "Fee", Num(V(b, "Fee")).ToString() },
                    { "IDUuDai", V(b, "IDUuDai") }, { "TenUuDai", V(Find("deals", "IDUuDai", V(b, "IDUuDai")), "TenUuDai") },
                }));

            case "billdatra":
                return Json(Bills(b => V(b, "IDACC") == F(f, "username") && V(b, "TrangThai") == "1").Select(b =>
                {
                    var deal = Find("deals", "IDUuDai", V(b, "IDUuDai"));
                    var shop = Find("shops", "IDShop", V(deal, "IDShop"));
                    return new Row
                    {
                        { "IDBill", V(b, "IDBill") }, { "TenShop", V(shop, "TenShop") },
                        { "LogoTron", V(shop, "LogoTron") }, { "Fee", Num(V(b, "Fee")).ToString() },
                        { "ThoiGian", V(b, "ThoiGian") }, { "TenUuDai", V(deal, "TenUuDai") }, { "DiaChi", V(shop, "DiaChi") },
                    };
                }));

            case "xemgopy":
                return Json(Table("comments").Where(c => V(c, "IDUuDai") == F(f, "iduudai")).OrderBy(c => Num(V(c, "IDGopY"))).Select(c =>
                {
                    var m = Find("members", "IDACC", V(c, "IDACC"));
                    return new Row
                    {
                        { "TenHienThi", V(m, "TenHienThi") }, { "HinhAnhTV", V(m, "HinhAnhTV") },
                        { "ThoiDiem", V(c, "ThoiDiem") }, { "GopY", V(c, "GopY") },
                    };
                }));

            case "guigopy":
            {
                var deal = Find("deals", "IDUuDai", F(f, "iduudai"));
                if (F(f, "gopy") == "" || deal == null) return "-1";
                Table("comments").Add(new Dictionary<string, string>
                {
                    ["IDGopY"] = NextId("comments", "IDGopY"),
                    ["IDACC"] = F(f, "username"),
                    ["IDUuDai"] = V(deal, "IDUuDai"),
                    ["IDShop"] = F(f, "idshop") == "" ? V(deal, "IDShop") : F(f, "idshop"),
                    ["IDChuoiShop"] = F(f, "idchuoishop"),
                    ["GopY"] = F(f, "gopy"),
                    ["ThoiDiem"] = Now(),
                });
                Log($"  comment by member {F(f, "username")} on deal {V(deal, "IDUuDai")}");
                return "1";
            }

            case "sukien":
                return Json(Page("events", "IDSuKien", f).Select(e => Pick(e, "IDSuKien", "TenSuKien", "NoiDungSK", "HinhAnhSK", "ThoiGian")));

            case "dangkysukien":
            {
                string member = F(f, "username"), id = F(f, "idsukien");
                if (Find("events", "IDSuKien", id) == null || Has("eventRegistrations", member, "IDSuKien", id)) return "-1";
                Table("eventRegistrations").Add(new Dictionary<string, string> { ["IDACC"] = member, ["IDSuKien"] = id });
                Log($"  member {member} registered for event {id}");
                return "1";
            }

            case "checksukien":
                return Flag(Has("eventRegistrations", F(f, "username"), "IDSuKien", F(f, "idsukien")));

            case "tintuc":
                return Json(Page("news", "IDTinTuc", f).Select(n => new Row
                {
                    { "IDTinTuc", V(n, "IDTinTuc") }, { "TuaDeTin", V(n, "TuaDeTin") },
                    { "NoiDungTin", V(n, "NoiDungTin") }, { "HinhAnhTT", WholeAddress(V(n, "HinhAnhTT")) },
                    { "LinkWeb", V(n, "LinkWeb") },
                }));

            case "danhsachthanhvien":
            {
                long offset = Math.Max(0, Num(F(f, "idthutu")));
                long count = Num(F(f, "soluong"));
                var rows = Table("members").OrderBy(m => Num(V(m, "IDACC"))).Skip((int)Math.Min(offset, int.MaxValue));
                if (count > 0) rows = rows.Take((int)count);
                return Json(rows.Select(MemberRow));
            }

            case "danhsachclb":
                return Json(Table("clubs").OrderBy(c => Num(V(c, "IDNhom"))).Select(c => Pick(c, "IDNhom", "CodeNhom", "TenNhom", "GhiChu")));

            default:
                return null;
        }
    }

    string WholeAddress(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        if (path.StartsWith("http://") || path.StartsWith("https://")) return path;
        return BaseAddress + path.TrimStart('/');
    }

    string CheckLogin(Dictionary<string, string> f)
    {
        string face = F(f, "idface");
        if (face != "")
        {
            if (Find("members", "Username", face) == null)
            {
                string name = F(f, "nickface") == "" ? face : F(f, "nickface");
                string id = NextId("members", "IDACC");
                Table("members").Add(new Dictionary<string, string>
                {
                    ["IDACC"] = id, ["Username"] = face, ["Password"] = null,
                    ["TenHienThi"] = name, ["HoTen"] = name,
                    ["TGThamGia"] = DateTime.Now.ToString("yyyy-MM-dd"),
                    ["LoaiTV"] = "0", ["IDChuoiShop"] = "0", ["HinhAnhTV"] = null, ["IDCLB"] = "0",
                });
                Log($"  new member {id} from face id {face} ({name})");
            }
            return "pass";
        }

        string user = F(f, "username"), password = F(f, "password");
        bool ok = user != "" && Table("members").Any(m => V(m, "Username") == user && V(m, "Password") != null && V(m, "Password") == password);
        return ok ? "pass" : "fail";
    }

    string Register(Dictionary<string, string> f)
    {
        string[] needed = { "hoten", "email", "phone", "username", "password" };
        if (needed.Any(k => F(f, k) == "")) return "-1";
        string user = F(f, "username"), email = F(f, "email");
        bool taken = Table("members").Any(m =>
            string.Equals(V(m, "Username"), user, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(V(m, "Email"), email, StringComparison.OrdinalIgnoreCase));
        if (taken) return "-1";

        string id = NextId("members", "IDACC");
        bool hasDefault = File.Exists(Path.Combine(imageRoot, "members", "default.png"));
        Table("members").Add(new Dictionary<string, string>
        {
            ["IDACC"] = id, ["Username"] = user, ["Password"] = F(f, "password"),
            ["TenHienThi"] = F(f, "hoten"), ["HoTen"] = F(f, "hoten"),
            ["Email"] = email, ["Phone"] = F(f, "phone"),
            ["TGThamGia"] = DateTime.Now.ToString("yyyy-MM-dd"),
            ["LoaiTV"] = "0", ["IDChuoiShop"] = "0", ["IDCLB"] = "0",
            ["HinhAnhTV"] = hasDefault ? "images/members/default.png" : null,
        });
        Log($"  new member {id}: {user}");
        return id;
    }

    string UseDeal(string member, string dealId)
    {
        var deal = Find("deals", "IDUuDai", dealId);
        if (deal == null || Find("members", "IDACC", member) == null || Has("uses", member, "IDUuDai", dealId)) return "-1";

        string now = Now();
        Table("uses").Add(new Dictionary<string, string> { ["IDACC"] = member, ["IDUuDai"] = dealId, ["ThoiGian"] = now });
        // The pending bill takes the first rank's discount of the deal's list.
        string first = (V(deal, "TyLeChietKhau") ?? "0").Split(',')[0];
        string bill = NextId("bills", "IDBill");
        Table("bills").Add(new Dictionary<string, string>
        {
            ["IDBill"] = bill, ["IDACC"] = member, ["IDUuDai"] = dealId,
            ["IDChuoiShop"] = V(Find("shops", "IDShop", V(deal, "IDShop")), "IDChuoiShop"),
            ["HangUuDai"] = "1", ["TyLeChietKhau"] = Num(first).ToString(),
            ["ThoiGian"] = now, ["TrangThai"] = "0", ["DoanhSo"] = null, ["Fee"] = null,
        });
        Log($"  member {member} uses deal {dealId}: pending bill {bill}");
        return "1";
    }

    string PayBill(Dictionary<string, string> f)
    {
        var bill = Bills(b => V(b, "TrangThai") == "0" && V(b, "IDACC") == F(f, "username") &&
                              V(b, "IDChuoiShop") == F(f, "idshop") && V(b, "IDUuDai") == F(f, "iduudai")).FirstOrDefault();
        if (bill == null) return "-1";

        if (!long.TryParse(F(f, "phithanhtoan"), out long fee))
            Log($"  note: phithanhtoan '{F(f, "phithanhtoan")}' is not a number; stored as 0");
        bill["TrangThai"] = "1";
        bill["Fee"] = fee.ToString();
        bill["DoanhSo"] = F(f, "doanhso");
        bill["ThoiGian"] = Now();
        Log($"  bill {V(bill, "IDBill")} paid: fee {fee}");
        return "1";
    }
}
