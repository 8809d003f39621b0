// Stand-in for the Unity engine (UnityEngine): downloads (WWW), asset bundles and textures.
// http URLs are fetched with HttpClient (which honours http_proxy); file: URLs read the file at the URL's path.
// A bundle here is a JSON text of named assets (see AssetBundle). Images are decoded with StbImageSharp and
// PNGs written with StbImageWriteSharp.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
	public class WWW {
		static readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>();
		readonly string url;
		volatile bool done;
		AssetBundle bundle;

		public WWW(string url) : this(url, null) { }

		WWW(string url, string cacheKey) {
			this.url = url;
			if (cacheKey != null && cache.TryGetValue(cacheKey, out byte[] stored)) {
				bytes = stored;
				progress = 1;
				done = true;
			} else {
				Task.Run(() => Load(cacheKey));
			}
		}

		// What was stored for this url and version comes back without a download.
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, url + "\n" + version);

		public bool isDone => done;
		public string error { get; private set; }
		public float progress { get; private set; }
		public byte[] bytes { get; private set; }
		public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
		public AudioClip audioClip => bytes == null ? null : new AudioClip { name = Path.GetFileName(url) };
		public AssetBundle assetBundle => bundle ??= bytes == null ? null : new AssetBundle(bytes);

		public Texture2D texture {
			get {
				if (bytes == null)
					return null;
				ImageResult image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				return new Texture2D(image.Width, image.Height) { name = Path.GetFileName(url), pixels = image.Data };
			}
		}

		async Task Load(string cacheKey) {
			try {
				Uri uri = new Uri(url);
				if (uri.IsFile) {
					bytes = File.ReadAllBytes(Uri.UnescapeDataString(uri.AbsolutePath));
				} else {
					using HttpClient client = new HttpClient();
					using HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
					if (!response.IsSuccessStatusCode)
						throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
					long length = response.Content.Headers.ContentLength ?? 0;
					using Stream stream = await response.Content.ReadAsStreamAsync();
					MemoryStream data = new MemoryStream();
					byte[] buffer = new byte[8192];
					int n;
					while ((n = await stream.ReadAsync(buffer)) > 0) {
						data.Write(buffer, 0, n);
						if (length > 0)
							progress = (float)data.Length / length;
					}
					bytes = data.ToArray();
				}
				progress = 1;
				if (cacheKey != null)
					cache[cacheKey] = bytes;
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
		}
	}

	// The bundle format: {"materials": [name, ...], "textures": {name: [width, height]},
	// "prefabs": {name: node}, "manifest": {bundle: [dependency, ...]}, "scenes": [name, ...]}, where a node is
	// {"name", "pos": [x, y, z], "active", "components": {type: {field: value}}, "children": [node, ...]}.
	public class AssetBundle : Object {
		static readonly JsonSerializerOptions fieldValues = new JsonSerializerOptions { IncludeFields = true };
		Dictionary<string, Object> assets = new Dictionary<string, Object>();

		internal AssetBundle(byte[] json) {
			JsonElement root = JsonDocument.Parse(json).RootElement;
			if (root.TryGetProperty("materials", out JsonElement materials))
				foreach (JsonElement m in materials.EnumerateArray())
					assets[m.GetString()] = new Material { name = m.GetString() };
			foreach (JsonProperty t in Section(root, "textures"))
				assets[t.Name] = new Texture2D(t.Value[0].GetInt32(), t.Value[1].GetInt32()) { name = t.Name };
			foreach (JsonProperty p in Section(root, "prefabs")) {
				GameObject prefab = Build(p.Value, null);
				Host.MakeAsset(prefab);
				assets[p.Name] = prefab;
			}
			if (root.TryGetProperty("scenes", out JsonElement scenes))
				foreach (JsonElement s in scenes.EnumerateArray())
					Host.loaded.Add(s.GetString());
			if (root.TryGetProperty("manifest", out JsonElement manifest))
				assets["AssetBundleManifest"] = new AssetBundleManifest {
					dependencies = manifest.EnumerateObject().ToDictionary(d => d.Name, d => d.Value.EnumerateArray().Select(e => e.GetString()).ToArray())
				};
		}

		static IEnumerable<JsonProperty> Section(JsonElement root, string name) =>
			root.TryGetProperty(name, out JsonElement section) ? section.EnumerateObject() : Enumerable.Empty<JsonProperty>();

		static GameObject Build(JsonElement node, Transform parent) {
			GameObject g = new GameObject(node.GetProperty("name").GetString());
			g.transform.SetParent(parent);
			if (node.TryGetProperty("pos", out JsonElement pos))
				g.transform.localPosition = new Vector3(pos[0].GetSingle(), pos[1].GetSingle(), pos[2].GetSingle());
			if (node.TryGetProperty("active", out JsonElement active))
				g.SetActive(active.GetBoolean());
			foreach (JsonProperty c in Section(node, "components")) {
				Type type = typeof(Host).Assembly.GetType(c.Name) ?? typeof(Host).Assembly.GetType("UnityEngine." + c.Name);
				Component component = g.AddComponent(type);
				foreach (JsonProperty f in c.Value.EnumerateObject()) {
					FieldInfo field = type.GetField(f.Name);
					field.SetValue(component, f.Value.Deserialize(field.FieldType, fieldValues));
				}
			}
			if (node.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray())
					Build(child, g.transform);
			return g;
		}

		public Object LoadAsset(string name) => assets != null && assets.TryGetValue(name, out Object asset) ? asset : null;

		// The bundle gives nothing after this; what it gave stays usable.
		public void Unload(bool unloadAllLoadedObjects) => assets = null;
	}

	public class AssetBundleManifest : Object {
		internal Dictionary<string, string[]> dependencies;
		/// <summary>
		/// Returns only the list stored for that bundle, and an empty array for an unknown name.
		/// Unity's GetAllDependencies also includes the dependencies of dependencies.
		/// </summary>
		public string[] GetAllDependencies(string assetBundleName) =>
			dependencies.TryGetValue(assetBundleName, out string[] d) ? d : new string[0];
	}

	public enum TextureFormat { ARGB32, RGBA32 }

	public class Texture : Object {
		public int width, height;
	}

	// Pixels are kept as RGBA bytes.
	public class Texture2D : Texture {
		internal byte[] pixels;

		/// <summary>
		/// format and mipmap are ignored: every texture here holds four RGBA bytes per pixel,
		/// unlike Unity, which keeps the requested format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true) {
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		/// <summary>
		/// Reads only from RenderTexture.active and throws when it is null, whereas Unity reads the
		/// screen in that case.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) {
			Texture2D from = RenderTexture.active;
			for (int row = 0; row < (int)source.height; row++)
				Array.Copy(from.pixels, (((int)source.y + row) * from.width + (int)source.x) * 4,
					pixels, ((destY + row) * width + destX) * 4, (int)source.width * 4);
		}

		/// <summary>
		/// Empty here, since the pixels live only in the byte array; in Unity, Apply uploads pixel
		/// changes to the graphics card.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG() {
			MemoryStream png = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}

	public class RenderTexture : Texture2D {
		public static RenderTexture active;
		/// <summary>
		/// depth is ignored, and this class derives from Texture2D here; in Unity, RenderTexture
		/// derives from Texture.
		/// </summary>
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
	}
}
