// Stand-in for the NativeDialog plugin (native OS alert boxes): nothing is shown; each box is answered at
// once by pressing its first button, whose callback gets the dialog id; the last box's message is kept.
using System;

public static class NativeDialog
{
	public enum IconType
	{
		Alert
	}

	public static string lastMessage;

	public static void MessageBox1(string id, string title, string message, IconType icon, string caption1, Action<string> handler1)
	{
		lastMessage = message;
		Answer(id, handler1);
	}

	public static void MessageBox2(string id, string title, string message, IconType icon, string caption1, string caption2, Action<string> handler1, Action<string> handler2)
	{
		lastMessage = message;
		Answer(id, handler1);
	}

	public static void MessageBox3(string id, string title, string message, IconType icon, string caption1, string caption2, string caption3, Action<string> handler1, Action<string> handler2, Action<string> handler3)
	{
		lastMessage = message;
		Answer(id, handler1);
	}

	private static void Answer(string id, Action<string> firstButtonHandler)
	{
		if (firstButtonHandler != null)
		{
			firstButtonHandler(id);
		}
	}
}
