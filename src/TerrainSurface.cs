/*
 * Reads the splatmap weights of one alphamap cell of the active terrain, taken either from a world
 * position or from cell indices, and finds the layer with the largest weight.
 */
using UnityEngine;

public class TerrainSurface : MonoBehaviour
{
    // Texture mix at a world position on the splatmap //
    public static float[] GetTextureMix(Vector3 worldPos)
    {
        Terrain terrain = Terrain.activeTerrain;
        TerrainData terrainData = terrain.terrainData;
        Vector3 terrainPos = terrain.transform.position;
        // Maps the offset from the terrain corner to a cell: 500 units into a 1000-unit terrain
        // with 512 alphamap columns gives column 256.
        int mapX = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
        int mapZ = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

        float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);
        // GetUpperBound(2) + 1 is the layer count of the one-cell block.
        float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];

        for (int i = 0; i < cellMix.Length; i++)
        {
            cellMix[i] = splatmapData[0, 0, i];
        }
        return cellMix; // Weights of each splatMap texture in point //
    }

    // Index from splatmap //
    public static float[] GetTextureMix(Vector2 index)
    {
        Terrain terrain = Terrain.activeTerrain;
        TerrainData terrainData = terrain.terrainData;
        // Fractions are truncated, so (3.9, 2.1) reads cell (3, 2).
        int mapX = (int)index.x;
        int mapZ = (int)index.y;

        float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);
        float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];

        for (int i = 0; i < cellMix.Length; i++)
        {
            cellMix[i] = splatmapData[0, 0, i];
        }
        return cellMix; // Weights of each splatMap texture in point //
    }

    // Main texture from world position on splatmap //
    public static int GetMainTexture(Vector3 worldPos)
    {
        float[] mix = GetTextureMix(worldPos);
        float maxMix = 0;
        int maxIndex = 0;

        for (int i = 0; i < mix.Length; i++)
        {
            // The strict comparison keeps the lowest index on ties, and a mix of all zeros returns
            // 0.
            if (mix[i] > maxMix)
            {
                maxIndex = i;
                maxMix = mix[i];
            }
        }
        return maxIndex;
    }

    // Main texture from index on splatmap //
    public static int GetMainTexture(Vector2 index)
    {
        float[] mix = GetTextureMix(index);
        float maxMix = 0;
        int maxIndex = 0;

        for (int i = 0; i < mix.Length; i++)
        {
            if (mix[i] > maxMix)
            {
                maxIndex = i;
                maxMix = mix[i];
            }
        }
        return maxIndex;
    }
}
