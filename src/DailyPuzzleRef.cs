/*
 * Names one stored puzzle by pack SKU and level number, plus a seed that varies its colours and
 * orientation yet gives the same result on every load.
 */
using System;
using GarleVia.Libraries.Flow3D;


// Used by DailyPuzzlesManager, used by LevelPacks at startup to create a special pack
public sealed class DailyPuzzleRef
{
    public string Sku;
    public int Number;
    public int RandomValue;
    
    public override string ToString()
    {
        return string.Format("DailyPuzzleRef({0} #{1}, Rand={2})", Sku, Number, RandomValue);
    }
    
    public CubePuzzle LoadPuzzle()
    {
        // The colour shuffle and the rotation draw from one generator seeded by RandomValue, so a
        // given ref always ends up turned clockwise the same one or two times.
        var randomGenerator = new System.Random(RandomValue);
        var puzzle = LevelPacks.GetBySku(Sku).GetLevel(Number);
        puzzle.RandomizeColors(randomGenerator);

        // Rotate puzzle randomly before returning it
        puzzle.RotateClockwise();
        if (randomGenerator.NextDouble() > 0.5)
        {
            puzzle.RotateClockwise();
        }
        
        return puzzle;
    }
}
