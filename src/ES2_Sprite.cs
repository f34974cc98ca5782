/*
 * Lets Easy Save 2 store a Sprite as its texture, rect, normalised pivot, pixels per unit and
 * name, then rebuild it with Sprite.Create; Read takes the values in the order Write stores them.
 */
using UnityEngine;

/// <summary>
/// This is a custom Sprite (De)Serializer, If you need to serialize a Sprite, just copy this file into
/// your project and call ES2.Save or ES2.Load with Sprite type.
/// Please note: Texture Assets must have Read/Write enabled.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
		public ES2_Sprite() : base( typeof(Sprite) ){ key=31; }
		
		public override void Write(object data, ES2Writer writer)
		{
			Sprite sprite = (Sprite)data;
			writer.Write (sprite.texture);
			writer.Write( sprite.rect );
			// Converts the bounds centre to a 0 to 1 pivot: a centred sprite gives 0.5, and one
			// whose centre.x equals its extents.x gives 0.
			float xOffset = - sprite.bounds.center.x / sprite.bounds.extents.x/2+0.5f;
			float yOffset = - sprite.bounds.center.y / sprite.bounds.extents.y/2+0.5f;
			writer.Write( new Vector2(xOffset, yOffset ));
			// Pixels per unit, so a 100-pixel-wide rect spanning 1 world unit gives 100.
			writer.Write( sprite.textureRect.width/sprite.bounds.size.x);
            writer.Write(sprite.name);
		}
		
		public override object Read(ES2Reader reader)
		{
			Sprite sprite = Sprite.Create(reader.Read<Texture2D>(),reader.Read<Rect>(),reader.Read<Vector2>(),reader.Read<float>());	
            sprite.name = reader.Read<string>();
			return sprite;
		}
}
