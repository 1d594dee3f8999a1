/*
 * Checks Log's line format and append behaviour: each test writes to a temporary file, closes the
 * Log, then reads lines back as time | project | function | [TAG] message.
 */
using System;
using System.IO;
using ePowerButton_NB;
using Xunit;

public class LogTests : IDisposable
{
	private readonly string path = Path.GetTempFileName();

	public void Dispose() => File.Delete(path);

	[Fact]
	public void LogWrite_WritesTimeProjectFunctionTagAndMessage()
	{
		Log log = new Log(path, "ePowerButton_NB");
		Log.LogWrite(log, LogType.Info, "Main", "started");
		Log.LogWrite(log, LogType.Warning, "Main", "slow");
		Log.LogWrite(log, LogType.Error, "Main", "failed");
		log.Close();

		string[] lines = File.ReadAllLines(path);
		Assert.Equal(3, lines.Length);
		string[] tags = { "[INFO] started", "[WARNING] slow", "[ERROR] failed" };
		for (int i = 0; i < tags.Length; i++)
		{
			string[] parts = lines[i].Split(" | ");
			// Only checks that the timestamp parses, since its value changes each run.
			Assert.True(DateTime.TryParse(parts[0], out _), lines[i]);
			Assert.Equal(new[] { "ePowerButton_NB", "Main", tags[i] }, parts[1..]);
		}
	}

	[Fact]
	public void LogWrite_SkipsNullLogAndAppendsToAnExistingFile()
	{
		// A null Log must be skipped without throwing or adding a line.
		Log.LogWrite(null, LogType.Error, "Main", "ignored");
		Log first = new Log(path, "first");
		Log.LogWrite(first, LogType.Info, "A", "one");
		first.Close();
		Log second = new Log(path, "second");
		Log.LogWrite(second, LogType.Info, "B", "two");
		second.Close();

		string[] lines = File.ReadAllLines(path);
		// Two lines show the second Log appended instead of overwriting.
		Assert.Equal(2, lines.Length);
		Assert.EndsWith(" | first | A | [INFO] one", lines[0]);
		Assert.EndsWith(" | second | B | [INFO] two", lines[1]);
	}
}
