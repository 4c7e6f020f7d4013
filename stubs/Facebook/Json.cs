// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json (hands on to System.Text.Json).
namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return System.Text.Json.JsonSerializer.Serialize(obj);
        }
    }
}
