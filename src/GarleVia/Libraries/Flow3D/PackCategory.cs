/*
 * LevelPacks parses this from a packs list field by name; an unknown name throws.
 */
namespace GarleVia.Libraries.Flow3D
{
    public enum PackCategory
    {
        Classic,
        SixSides
    }
}
