/*
 * Turns encoded image streams into Unity textures or sprites. Each method reads the whole stream
 * from its start into a byte array, lets Texture2D.LoadImage decode it, and then closes the
 * stream, so the caller cannot reuse it. The Image overloads take the stream from
 * image.ImageStream.
 */
using System.IO;
using CutChecker.Common;
using UnityEngine;
using Image = CutChecker.Common.Image;

namespace ImageConvert
{
    public class ImageConverter
    {
        public static Sprite GetSpriteFromBitmap(Image image)
        {
            var stream = image.ImageStream;
            // The 1×1 size is only a starting value; LoadImage resizes the texture to the decoded
            // image.
            var texture = new Texture2D(1, 1);
            var data = new byte[stream.Length];
            // Rewinding means the stream's earlier position does not matter; the stream must
            // support seeking.
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(data, 0, (int)stream.Length);
            texture.LoadImage(data);
            stream.Close();
            // The sprite spans the whole texture, with its pivot at the bottom-left corner.
            var spite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            return spite;
        }

        public static Sprite GetSpriteFromBitmap(Stream stream)
        {
            var texture = new Texture2D(1, 1);
            var data = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(data, 0, (int)stream.Length);
            texture.LoadImage(data);
            stream.Close();
            var spite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            return spite;
        }

        public static Texture2D GetTextureFromBitmap(Image image)
        {
            var stream = image.ImageStream;
            var texture = new Texture2D(1, 1);
            var data = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(data, 0, (int)stream.Length);
            texture.LoadImage(data);
            stream.Close();
            return texture;
        }

        public static Texture2D GetTextureFromBitmap(Stream stream)
        {
            var texture = new Texture2D(1, 1);
            var data = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(data, 0, (int)stream.Length);
            texture.LoadImage(data);
            stream.Close();
            return texture;
        }
    }
}
