/*
 * Rewrites the terrain's data at start, as the flags choose. It can build a splatmap from height,
 * steepness, a surface mask and optionally a road map, a grass detail layer on cells where layer 1
 * dominates, and a filtered tree list. SplatMap runs before DetailMap, which reads the alphamaps
 * back through TerrainSurface, so a freshly generated splatmap drives the grass. The splatmap
 * writes five layers: 0 for low ground, 1 for higher flat ground, 2 for cliffs, 3 for roads and 4
 * for masked surface.
 */
using System.Linq;
using System.Collections;
using UnityEngine;

public class TerrainGeneration : MonoBehaviour
{
    public float beachHeight;
    public float beachSize;
    public float cliffSteepness;
    [Range(0, 20)]
    public int detailGrassDensity;
    public float treeHeight;
    public Texture2D surfaceMask;
    public float maskTreshold;
    public Texture2D roadMap;
    public bool GenerateSplatMap;
    public bool GenerateRoadSplatMap;
    public bool GenerateDetailMap;
    public bool UpdateTrees;

    private void Start()
    {
        if (GenerateSplatMap)
        {
            SplatMap();
        }
        if (GenerateDetailMap)
        {
            DetailMap();
        }
        if (UpdateTrees)
        {
            RemoveTrees();
        }
    }

    private void SplatMap()
    {
        TerrainData terrainData = GetComponent<Terrain>().terrainData;
        float[,,] splatMap = new float[terrainData.alphamapWidth, terrainData.alphamapHeight, terrainData.alphamapLayers];

        for (int y = 0; y < terrainData.alphamapHeight; y++)
        {
            for (int x = 0; x < terrainData.alphamapWidth; x++)
            {
                float normalizedY = (float)y / terrainData.alphamapHeight;
                float normalizedX = (float)x / terrainData.alphamapWidth;

                // The loop's y feeds the first coordinate of both the height and steepness
                // lookups, and x feeds the second.
                float height = terrainData.GetHeight(Mathf.RoundToInt(normalizedY * terrainData.heightmapHeight), Mathf.RoundToInt(normalizedX * terrainData.heightmapWidth));
                float steepness = terrainData.GetSteepness(normalizedY, normalizedX);

                // Starts at zero for each pixel, so any layer the branches below leave unset has
                // no weight.
                float[] splatWeights = new float[terrainData.alphamapLayers];

                // Cliff splat map generation //
                if (steepness > cliffSteepness)
                {
                    // Where the mask's gray value is above maskTreshold, the cliff layer blends
                    // toward layer 4 by that value: gray 0.7 gives layer 2 a weight of 0.3 and
                    // layer 4 a weight of 0.7.
                    if (surfaceMask.GetPixel(y, x).grayscale > maskTreshold)
                    {
                        float blend = surfaceMask.GetPixel(y, x).grayscale;
                        splatWeights[0] = 0;
                        splatWeights[1] = 0;
                        splatWeights[2] = Mathf.Lerp(1, 0, blend);
                        splatWeights[4] = Mathf.Lerp(0, 1, blend);
                    }
                    else
                    {
                        splatWeights[0] = 0;
                        splatWeights[1] = 0;
                        splatWeights[2] = 1;
                    }
                }

                // Below beach height = dirt splat map generation //
                else if (height < beachHeight - beachSize)
                {
                    splatWeights[0] = 1;
                    splatWeights[1] = 0;
                    splatWeights[2] = 0;
                }

                // Beach height = sand + dirt splat map generation //
                else if (height > beachHeight - beachSize && height < beachHeight + beachSize)
                {
                    // The blend factor runs from 0 at the lower beach edge to 1 at the upper edge.
                    // With beachHeight 10 and beachSize 2, height 9 gives (9 - 8) / 4 = 0.25, so
                    // layer 0 gets 0.75 and layer 1 gets 0.25.
                    splatWeights[0] = Mathf.Lerp(1, 0, (height - (beachHeight - beachSize)) / ((beachHeight + beachSize) - (beachHeight - beachSize)));
                    splatWeights[1] = Mathf.Lerp(0, 1, (height - (beachHeight - beachSize)) / ((beachHeight + beachSize) - (beachHeight - beachSize)));
                    splatWeights[2] = 0;
                }

                // Grass splat map generation //
                else
                {
                    // Heights that lie exactly on either beach edge fail both strict tests above
                    // and also land here.
                    if (surfaceMask.GetPixel(y, x).grayscale > maskTreshold)
                    {
                        float blend = surfaceMask.GetPixel(y, x).grayscale;
                        splatWeights[0] = 0;
                        splatWeights[2] = 0;
                        splatWeights[1] = Mathf.Lerp(1, 0, blend);
                        splatWeights[4] = Mathf.Lerp(0, 1, blend);
                    }
                    else
                    {
                        splatWeights[0] = 0;
                        splatWeights[1] = 1;
                        splatWeights[2] = 0;
                    }
                }

                // Road splat map generation //
                float roadValue = GenerateRoadSplatMap ? roadMap.GetPixel(y, x).grayscale : 0;

                // With road generation on, the road value scales down layers 0 to 3. Layer 4 keeps
                // its weight.
                for (int i = 0; i <= 3; i++)
                {
                    splatWeights[i] *= 1 - roadValue;
                }

                if (roadValue > 0 && GenerateRoadSplatMap == true)
                {
                    // In masked pixels the road layer and layer 4 come from the mask gray value
                    // and replace the earlier layer 4 weight, without using roadValue. Elsewhere
                    // the road layer takes roadValue itself, so a road pixel with value 0.5 over
                    // pure grass gives grass 0.5 and road 0.5.
                    if (surfaceMask.GetPixel(y, x).grayscale > maskTreshold)
                    {
                        float blend = surfaceMask.GetPixel(y, x).grayscale;
                        splatWeights[3] = Mathf.Lerp(1, 0, blend);
                        splatWeights[4] = Mathf.Lerp(0, 1, blend);
                    }
                    else
                    {
                        splatWeights[3] = roadValue;
                    }
                }

                // Normalize weights //
                float totalWeight = splatWeights.Sum();
                // Dividing by the sum makes each cell's weights add up to 1; weights of 0.5, 0.5
                // and 0.5 become a third each.
                for (int i = 0; i < terrainData.alphamapLayers; i++)
                {
                    splatWeights[i] /= totalWeight;
                    splatMap[x, y, i] = splatWeights[i];
                }
            }
        }
        terrainData.SetAlphamaps(0, 0, splatMap);
    }

    private void DetailMap()
    {
        TerrainData terrainData = GetComponent<Terrain>().terrainData;
        // Keeps the current detail resolution and sets 8 cells per patch.
        terrainData.SetDetailResolution(terrainData.detailResolution, 8);
        int[,] grassDensityTab = new int[terrainData.detailResolution, terrainData.detailResolution];

        for (int y = 0; y < terrainData.detailResolution; y++)
        {
            for (int x = 0; x < terrainData.detailResolution; x++)
            {
                // Detail cell coordinates are passed as alphamap indices without rescaling.
                int index = TerrainSurface.GetMainTexture(new Vector2(y, x));

                if (index == 1)
                {
                    // Grass grows only where layer 1 has the largest weight; every other cell gets
                    // zero density in detail layer 0.
                    grassDensityTab[x, y] = detailGrassDensity;
                }
                else
                {
                    grassDensityTab[x, y] = 0;
                }
            }
        }
        terrainData.SetDetailLayer(0, 0, 0, grassDensityTab);
    }

    private void RemoveTrees()
    {
        TerrainData terrainData = GetComponent<Terrain>().terrainData;
        Terrain currentTerrain = GetComponent<Terrain>();
        ArrayList updatedTreeInstances = new ArrayList();

        for (int i = 0; i < terrainData.treeInstances.Length; i++)
        {
            TreeInstance tree = terrainData.treeInstances[i];
            Vector3 worldTreePosition = tree.position;
            // Tree positions are stored as 0 to 1 fractions of the terrain size. Scaling by the
            // size and adding the terrain position gives world space, so x 0.25 on a 1000-unit
            // terrain at the origin becomes 250.
            worldTreePosition = currentTerrain.gameObject.transform.position + new Vector3(worldTreePosition.x * terrainData.size.x, worldTreePosition.y * terrainData.size.y, worldTreePosition.z * terrainData.size.z);
            Vector3 normalizedTreePosition = GetNormalizedTerrainPosition(currentTerrain, worldTreePosition);
            float steepness = terrainData.GetSteepness(normalizedTreePosition.x, normalizedTreePosition.z);

            // A tree stays only if its sampled ground height is at least treeHeight and its slope
            // is below cliffSteepness; all other trees are removed.
            if (currentTerrain.SampleHeight(worldTreePosition) >= treeHeight && steepness < cliffSteepness)
            {
                updatedTreeInstances.Add(tree);
            }
        }
        terrainData.treeInstances = (TreeInstance[])updatedTreeInstances.ToArray(typeof(TreeInstance));
        currentTerrain.Flush();
    }

    private Vector3 GetNormalizedTerrainPosition(Terrain terrain, Vector3 worldPos)
    {
        worldPos = worldPos - terrain.transform.position;
        // InverseLerp clamps to 0..1, so points off the terrain map to its edge, and the y
        // component is always 0.
        return new Vector3(Mathf.InverseLerp(0, terrain.terrainData.size.x, worldPos.x), 0, Mathf.InverseLerp(0, terrain.terrainData.size.z, worldPos.z));
    }
}
