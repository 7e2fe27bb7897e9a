using System;

/// <summary>
/// The id of a server object (card, cartel, profile, message...), held as its text. A string
/// converts to it implicitly, which also lets LitJson fill MetaID fields from JSON strings; it
/// converts back to a string explicitly. Two ids are equal when their texts are equal.
/// </summary>
public class MetaID
{
	private string id;

	public MetaID(string id)
	{
		this.id = id;
	}

	public bool Valid()
	{
		return !string.IsNullOrEmpty(id);
	}

	public override string ToString()
	{
		return id;
	}

	public override bool Equals(object obj)
	{
		MetaID other = obj as MetaID;
		return !ReferenceEquals(other, null) && other.id == id;
	}

	public override int GetHashCode()
	{
		return (id == null) ? 0 : id.GetHashCode();
	}

	public static bool operator ==(MetaID a, MetaID b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
		{
			return false;
		}
		return a.id == b.id;
	}

	public static bool operator !=(MetaID a, MetaID b)
	{
		return !(a == b);
	}

	public static implicit operator MetaID(string id)
	{
		return new MetaID(id);
	}

	public static explicit operator string(MetaID id)
	{
		return ReferenceEquals(id, null) ? null : id.id;
	}
}
