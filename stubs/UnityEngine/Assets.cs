// Stand-in for the Unity engine's assets: Resources loading from Assets/Resources, text assets,
// textures with a small PNG reader and writer, sprites, audio clips, materials and render textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static class Resources
	{
		internal static string Root { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				GameObject prefab = Engine.LoadPrefab(path);
				if (prefab != null) return prefab;
			}
			string file = Path.Combine(Root, path);
			string name = Path.GetFileName(path);
			// Only .xml and .txt files become text assets here; Unity also accepts other text
			// extensions such as .json and .bytes.
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in new[] { ".xml", ".txt" })
					if (File.Exists(file + ext)) return new TextAsset { name = name, textValue = File.ReadAllText(file + ext) };
			// Images come only from 8-bit PNG files, and audio clips and other asset kinds load as
			// null here, unlike Unity.
			if (File.Exists(file + ".png"))
			{
				if (type.IsAssignableFrom(typeof(Texture2D))) return Texture2D.ReadPng(File.ReadAllBytes(file + ".png"), name);
				if (type == typeof(Sprite))
				{
					Texture2D tex = Texture2D.ReadPng(File.ReadAllBytes(file + ".png"), name);
					Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					s.name = name;
					return s;
				}
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		internal string textValue;
		public string text { get { return textValue; } }
	}

	public enum TextureFormat { ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		internal int w;
		internal int h;
		public int width { get { return w; } }
		public int height { get { return h; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>Pixels are kept row by row from the bottom row up, as the engine's GetPixels gives them.</summary>
	public class Texture2D : Texture
	{
		internal Color[] pixels;

		/// <summary>
		/// The format and mipmap arguments are ignored; Unity creates the texture in that format,
		/// with or without mipmaps.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new UnityException("SetPixels: wrong number of pixels");
			Array.Copy(colors, pixels, colors.Length);
		}

		/// <summary>
		/// Does nothing here; Unity uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[h * (w * 4 + 1)];
			int k = 0;
			for (int row = h - 1; row >= 0; row--)
			{
				raw[k++] = 0;
				for (int x = 0; x < w; x++)
				{
					Color c = pixels[row * w + x];
					raw[k++] = ToByte(c.r); raw[k++] = ToByte(c.g); raw[k++] = ToByte(c.b); raw[k++] = ToByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, w); PutInt(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Math.Round(Math.Min(1f, Math.Max(0f, f)) * 255f); }

		static void PutInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static int GetInt(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(0xffffffffu, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xffffffffu;
			byte[] c = new byte[4];
			PutInt(c, 0, (int)crc);
			s.Write(c, 0, 4);
		}

		static uint Crc(uint crc, byte[] data, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

		/// <summary>Reads an 8-bit RGB or RGBA PNG (any filter, no interlace).</summary>
		internal static Texture2D ReadPng(byte[] png, string name)
		{
			int at = 8, width = 0, height = 0, colorType = 0;
			MemoryStream idat = new MemoryStream();
			while (at + 8 <= png.Length)
			{
				int len = GetInt(png, at);
				string type = System.Text.Encoding.ASCII.GetString(png, at + 4, 4);
				if (type == "IHDR")
				{
					width = GetInt(png, at + 8);
					height = GetInt(png, at + 12);
					colorType = png[at + 17];
					if (png[at + 16] != 8 || (colorType != 6 && colorType != 2) || png[at + 20] != 0)
						throw new UnityException("Unsupported PNG format in " + name);
				}
				else if (type == "IDAT") idat.Write(png, at + 8, len);
				at += 12 + len;
			}
			int bpp = colorType == 6 ? 4 : 3, stride = width * bpp;
			byte[] raw = new byte[height * (stride + 1)];
			using (ZLibStream zs = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress))
			{
				int read = 0, n;
				while (read < raw.Length && (n = zs.Read(raw, read, raw.Length - read)) > 0) read += n;
			}
			Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
			tex.name = name;
			byte[] prev = new byte[stride], cur = new byte[stride];
			for (int row = 0; row < height; row++)
			{
				int filter = raw[row * (stride + 1)];
				Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
					cur[i] = (byte)(cur[i] + add);
				}
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int p = x * bpp;
					tex.pixels[y * width + x] = new Color(cur[p] / 255f, cur[p + 1] / 255f, cur[p + 2] / 255f, bpp == 4 ? cur[p + 3] / 255f : 1f);
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return tex;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}

	public class Sprite : Object
	{
		internal Texture2D tex;
		internal Rect rect;
		internal Vector2 pivot;

		public Texture2D texture { get { return tex; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { tex = texture, rect = rect, pivot = pivot, name = texture.name };
		}
	}

	/// <summary>
	/// Unity's AudioClip has no public constructor; clips there come from assets or from
	/// AudioClip.Create.
	/// </summary>
	public class AudioClip : Object
	{
		/// <summary>For the host: a named placeholder clip.</summary>
		public AudioClip(string name) { this.name = name; }
	}

	public class Shader : Object { }

	public class Material : Object
	{
		internal readonly Shader shader;
		internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
	}

	/// <summary>Holds the number of the frame whose image it carries.</summary>
	public class RenderTexture : Texture
	{
		internal int frame;
	}

	public static class Graphics
	{
		/// <summary>
		/// Only the frame number is copied, and a source that is not a RenderTexture throws; Unity
		/// copies the pixels of any texture.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { dest.frame = ((RenderTexture)source).frame; }
		/// <summary>
		/// The material is ignored; Unity draws the source through the material's shader into dest.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }
	}
}
