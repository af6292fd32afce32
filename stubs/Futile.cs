// Stand-in for Futile: atlas elements loaded from image files, and sprites.
public static class Futile { public static FAtlasManager atlasManager = new(); }
public class FutileException(string message) : Exception(message);
public class FAtlasElement(string name) { public string name = name; }
public class FAtlasManager {
	public Dictionary<string, FAtlasElement> elements = [];
	public void LoadImage(string path) => Load(path, path + ".png");
	/// <summary>
	/// Only checks that the file exists and records the name; Futile itself loads the image.
	/// </summary>
	public void Load(string name, string file) => elements[name] = File.Exists(AssetManager.ResolveFilePath(file)) ? new(name) : throw new FutileException("Couldn't load the image at " + file);
	public FAtlasElement GetElementWithName(string name) => elements.TryGetValue(name, out var e) ? e : throw new FutileException($"Couldn't find element named '{name}'");
}
public class FSprite(string elementName) {
	public FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName);
	public float x, y;
	public void SetPosition(Vector2 pos) => (x, y) = (pos.x, pos.y);
}
