// Stands in for the phone's screen and fingers: starts the app (PhoneDriver) and takes one command a
// line from standard input: show, tap <button text>, type <x:Name or placeholder> <text>,
// pick <x:Name> <index>, back, quit. Prints the page after each; alerts, opened addresses and
// notifications print as they happen.
using MobileTime.Phone;

var phone = PhoneDriver.Start(Environment.GetEnvironmentVariable("MOBILETIME_SERVER"));
Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    var command = line.Split(' ', 2)[0];
    var rest = line.Length > command.Length ? line.Substring(command.Length + 1).Trim() : "";
    try
    {
        switch (command)
        {
            case "":
                continue;
            case "quit":
                return;
            case "show":
                break;
            case "tap":
                phone.Tap(rest);
                break;
            case "type":
                // A name or placeholder with spaces goes in quotes: type "User name" bob
                string name, text;
                if (rest.StartsWith('"') && rest.IndexOf('"', 1) > 0)
                {
                    name = rest.Substring(1, rest.IndexOf('"', 1) - 1);
                    text = rest.Substring(rest.IndexOf('"', 1) + 1).Trim();
                }
                else
                {
                    name = rest.Split(' ', 2)[0];
                    text = rest.Length > name.Length ? rest.Substring(name.Length + 1) : "";
                }
                phone.Type(name, text);
                break;
            case "pick":
                var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                phone.Pick(parts[0], int.Parse(parts[1]));
                break;
            case "back":
                phone.Back();
                break;
            default:
                Console.WriteLine("commands: show, tap <button text>, type <x:Name or placeholder> <text>, pick <x:Name> <index>, back, quit");
                continue;
        }
    }
    catch (Exception ex)
    {
        Report(ex);
    }
    Print();
}

void Print()
{
    try
    {
        Console.WriteLine(phone.Show());
    }
    catch (Exception ex)
    {
        Report(ex);
        Console.WriteLine(phone.Show());
    }
}

static void Report(Exception ex)
{
    Console.WriteLine("! " + ex.Message);
    if (ex is AggregateException crash)
        foreach (var inner in crash.InnerExceptions)
            Console.WriteLine("! " + inner);
}
