// Extension methods to easily serialize JSON strings from native structures.
public static class MiniJsonExtensions
{
	public static string toJson( this System.Collections.Hashtable obj )
	{
		// Both toJson overloads pass the collection straight to MiniJSON.jsonEncode.
		return MiniJSON.jsonEncode( obj );
	}
	
	
	public static string toJson( this System.Collections.Generic.Dictionary<string,string> obj )
	{
		return MiniJSON.jsonEncode( obj );
	}
	
	
	public static System.Collections.ArrayList arrayListFromJson( this string json )
	{
		// The 'as' cast gives null, not an exception, when the decoded value is not an ArrayList.
		return MiniJSON.jsonDecode( json ) as System.Collections.ArrayList;
	}
	
	
	public static System.Collections.Hashtable hashtableFromJson( this string json )
	{
		// Likewise null when the decoded value is not a Hashtable.
		return MiniJSON.jsonDecode( json ) as System.Collections.Hashtable;
	}
}
