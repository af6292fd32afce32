// Stand-in for SlugBase: characters from the mods' slugbase/*.json, and their features.
using System.Text.Json.Nodes;

namespace SlugBase {
	public class SlugBaseCharacter(JsonNode json) {
		public JsonObject Features = json["features"]?.AsObject();
		static Dictionary<string, SlugBaseCharacter> all;
		public static bool TryGet(SlugcatStats.Name name, out SlugBaseCharacter character) {
			all ??= ModManager.ActiveMods.Select(m => Path.Combine(m, "slugbase")).Where(Directory.Exists)
				.SelectMany(d => Directory.GetFiles(d, "*.json")).Select(f => JsonNode.Parse(File.ReadAllText(f)))
				.ToDictionary(j => (string)j["id"], j => new SlugBaseCharacter(j));
			return all.TryGetValue(name.value, out character);
		}
	}
}
namespace SlugBase.Features {
	public class PlayerFeature<T>(string id, Func<JsonNode, T> parse) {
		public bool TryGet(Player player, out T value) {
			value = default;
			if (!SlugBaseCharacter.TryGet(player.SlugCatClass, out var c) || c.Features?[id] is not JsonNode n) return false;
			// Parsed on each lookup here; SlugBase parses features once when a character loads.
			value = parse(n);
			return true;
		}
	}
	public static class FeatureTypes { public static PlayerFeature<bool> PlayerBool(string id) => new(id, n => (bool)n); }
}
