// Stand-in for MiniJSON, the one-file JSON parser that Unity projects carry, handed on to System.Text.Json:
// an object gives Dictionary<string, object>, an array List<object>, a whole number long, another number
// double; text that isn't JSON gives null.
using System.Linq;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		public static object Deserialize(string json) {
			try {
				using JsonDocument document = JsonDocument.Parse(json);
				return Value(document.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Value(JsonElement e) => e.ValueKind switch {
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Value).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out long whole) ? whole : (object)e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null
		};
	}
}
