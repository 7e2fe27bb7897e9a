using System;
using System.Globalization;

/// <summary>
/// A point in time on the server's clock (UTC). Its text form, as sent to and read from the
/// server, is the number of seconds since 1970-01-01 UTC with their fraction; an ISO 8601 date is
/// also read.
/// A string converts to it implicitly, which lets LitJson fill ServerTime fields from JSON.
/// "Now" is ProfileManager.GetServerTime(). new ServerTime() holds DateTime.MinValue.
/// </summary>
public class ServerTime
{
	private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private DateTime time;

	public ServerTime()
	{
		time = DateTime.MinValue;
	}

	public ServerTime(DateTime time)
	{
		this.time = time;
	}

	public ServerTime(string text)
	{
		decimal seconds;
		if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
		{
			time = epoch.AddTicks((long)(seconds * TimeSpan.TicksPerSecond));
		}
		else
		{
			time = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}
	}

	public static implicit operator ServerTime(string text)
	{
		return (text == null) ? null : new ServerTime(text);
	}

	public DateTime Time()
	{
		return time;
	}

	public string SendString()
	{
		return ((decimal)(time - epoch).Ticks / TimeSpan.TicksPerSecond).ToString(CultureInfo.InvariantCulture);
	}

	public bool IsInTheFuture()
	{
		return time > MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
	}

	public bool IsInTheFuture(ServerTime from)
	{
		return time > from.Time();
	}

	public bool IsInThePast()
	{
		return !IsInTheFuture();
	}

	/// <summary>
	/// From the server's now until this time (negative once it has passed).
	/// </summary>
	public TimeSpan SpanToServer()
	{
		return time - MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
	}

	/// <summary>
	/// From this time until the server's now (negative while it lies ahead).
	/// </summary>
	public TimeSpan SpanFromServer()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.GetServerTime() - time;
	}

	public TimeSpan AbsSpanFromServer()
	{
		return SpanFromServer().Duration();
	}

	public DateTime LocalTime()
	{
		return time.ToLocalTime();
	}

	public override string ToString()
	{
		return time.ToString(CultureInfo.InvariantCulture);
	}
}
