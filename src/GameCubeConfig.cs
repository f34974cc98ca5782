/*
 * Look of the cube shared by its tiles: collider widening on open edges, tile and bridge colours,
 * one pool of pipe meshes per CubePipeMesh.Type (indexed by the type's value), the pool of filler
 * joints, and one pipe material per colour, made from pipeMaterial on first use.
 */
using System.Collections.Generic;
using PelnoNor.Utils;
using UnityEngine;

public class GameCubeConfig : MonoBehaviour
{
    public static GameCubeConfig instance;

    public float colliderExpansionFactor = 0.4f;
    public Color bridgeColor = Color.gray;
    public Color baseTileColor = Color.white;
    public float colorTileMultiplier = 1f;

    public Material pipeMaterial;
    public ObjectPool[] cubePipeMeshPools;
    public ObjectPool poolFillerCorner;

    private readonly Dictionary<Color, Material> _pipeMaterials = new Dictionary<Color, Material>();

    private void Awake()
    {
        instance = this;
    }

    public ObjectPool GetCubePipeMeshPool(CubePipeMesh.Type type)
    {
        return cubePipeMeshPools[(int)type];
    }

    public Material GetOrCreatePipeMaterial(Color color)
    {
        Material material;
        if (!_pipeMaterials.TryGetValue(color, out material))
        {
            material = new Material(pipeMaterial);
            material.color = color;
            _pipeMaterials[color] = material;
        }
        return material;
    }
}
