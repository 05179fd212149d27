// Runs the form example: reads one command a line from standard input and prints the form after each.
using System;

public static class Program
{
	public static void Main()
	{
		FormExample form = FormExample.Build();
		Console.WriteLine(form.Describe());

		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Console.WriteLine("> " + line);
			try
			{
				if (!form.Execute(line))
					Console.WriteLine(FormExample.c_Usage);
			}
			catch (FormatException e)
			{
				Console.WriteLine("[error] " + e.Message);
			}
			Console.WriteLine(form.Describe());
		}
	}
}
