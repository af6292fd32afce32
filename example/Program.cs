// Runs one host, ticking it once per input line and printing its state after each.
var host = new Host("Nightstriker");
Console.WriteLine("title card: " + Host.intro.illustrations[2].fileName);
for (string line; (line = Console.ReadLine()) != null; Console.WriteLine(host)) host.Tick(line.ToUpperInvariant());
