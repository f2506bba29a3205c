// Stand-in for the game's web server: the account page (VoxelAccount.php: signUp, signIn,
// resetPassword) and the game page (Tofu.php: getHighscore, setHighscore, getRecord, setRecord).
// It listens on 127.0.0.1 at the port given as its argument or in GAME_SERVER_PORT (default 5080),
// keeps its data in memory, and answers between <!--START--> and <!--END-->; an error is a line
// break followed by the message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

int port = int.Parse(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080");
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Game server stand-in listening on http://127.0.0.1:{port}");

var users = new List<User>();
var scores = new Dictionary<(int user, int map), int>();

while (true)
{
    var context = listener.GetContext();
    string answer;
    try
    {
        using var reader = new StreamReader(context.Request.InputStream);
        var form = reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split('=', 2))
            .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => WebUtility.UrlDecode(pair.ElementAtOrDefault(1) ?? ""));
        string Field(string name) => form.TryGetValue(name, out var value) ? value : "";
        answer = context.Request.Url.AbsolutePath.EndsWith("VoxelAccount.php") ? Account(Field) : Game(Field);
    }
    catch (Exception e)
    {
        answer = "\n" + e.Message;
    }
    var bytes = Encoding.UTF8.GetBytes("<!--START-->" + answer + "<!--END-->");
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

string Account(Func<string, string> field)
{
    const string prefix = "Voxel_Account::";
    string email = field(prefix + "email"), password = field(prefix + "passwd");
    var user = users.FirstOrDefault(u => u.Email == email);
    switch (field("serverAction"))
    {
        case "signUp":
            if (user != null)
                return "\nThis email is already taken";
            user = new User(users.Count + 1, email, field(prefix + "nick"), password, field(prefix + "birth_date"));
            users.Add(user);
            return user.Id.ToString();
        case "signIn":
            return user != null && user.Password == password ? $"{user.Nick}\n{user.Id}" : "\nWrong email or password";
        case "resetPassword":
            if (user == null || user.BirthDate != field(prefix + "birth_date"))
                return "\nWrong email or birth date";
            user.Password = password;
            return "true";
    }
    return "\nUnknown action";
}

string Game(Func<string, string> field)
{
    const string score = "Tofu_STA_Score::", record = "Tofu_STA_User::";
    int.TryParse(field(score + "user_id"), out int userId);
    int.TryParse(field(score + "map_id"), out int mapId);
    var user = users.FirstOrDefault(u => u.Id == userId);
    switch (field("serverAction"))
    {
        case "getHighscore":
            return Table(mapId);
        case "setHighscore":
            if (user == null)
                return "\nSign in to send a record";
            int value = int.Parse(field(score + "value"));
            if (!scores.TryGetValue((userId, mapId), out int best) || value < best)
                scores[(userId, mapId)] = value;
            return field("get") == "1" ? Table(mapId) : "true";
        case "getRecord":
            return user == null ? "\nSign in to load progress" : $"{user.RecordVersion}\n{user.Record}";
        case "setRecord":
            if (user == null)
                return "\nSign in to save progress";
            if (field(record + "record_version") != user.RecordVersion.ToString())
                return "\nThe progress on the server has changed";
            user.Record = field(record + "record");
            return (++user.RecordVersion).ToString();
    }
    return "\nUnknown action";
}

// Ten rows of place, score and nick, best first; an unfilled place has an empty score and nick.
string Table(int mapId)
{
    var rows = scores.Where(s => s.Key.map == mapId).OrderBy(s => s.Value).Take(10)
        .Select(s => $"{s.Value}\n{users.First(u => u.Id == s.Key.user).Nick}").ToList();
    return string.Concat(Enumerable.Range(0, 10).Select(i => $"{i + 1}\n{(i < rows.Count ? rows[i] : "\n")}\n"));
}

class User(int id, string email, string nick, string password, string birthDate)
{
    public int Id => id;
    public string Email => email;
    public string Nick => nick;
    public string BirthDate => birthDate;
    public string Password { get; set; } = password;
    public int RecordVersion { get; set; }
    public string Record { get; set; } = "";
}
