/*
 * Builds ring-segment meshes and joins them, from a grid of digit strings, into one mesh for each
 * shape id, laid out around a cylinder. generateShapes parses shapeMap and makes three successive
 * rotateArray copies of it. It runs createShapes on all four grids. createShapes asks generate for
 * six single-side segment meshes and places a copy of each visible side at every cell of each id,
 * with per-cell UVs from ManipulateUV or from edgeToTextureOffset with ManipulateUVEdge. The
 * result is kept in generatedShapes; sendToParts and previewShapes read it, so generateShapes has
 * to run before them.
 */
using System.Collections.Generic;
using UnityEngine;

using AdvancedInspector;
using Beldera;

public class CircleMeshGenerator : MonoBehaviour {
    /// <summary>
    /// Filled by testGenerate with one full segment and cloned around the axis by previewTube.
    /// </summary>
    public Mesh mesh;
    
    [Group("Generate")]
    public int stepCount;
    /// <summary>
    /// Height of one segment and the vertical spacing between shape map rows.
    /// </summary>
    [Group("Generate")]
    public float height;
    /// <summary>
    /// Radial depth of the wall, split evenly inside and outside the centre radius in generate.
    /// </summary>
    [Group("Generate")]
    public float tickness;
    /// <summary>
    /// Offsets added to the corner normals in generate.
    /// </summary>
    [Group("Generate"),SerializeField]
    public NormalsEdit normals;
    /// <summary>
    /// One string per row, one character per cell as read by stringToDigits, 0 meaning empty;
    /// createShapes bounds every row by the length of the first, so rows must be equally long.
    /// </summary>
    [Group("Generate")]
    public string[] shapeMap;

    /// <summary>
    /// Filled by generateShapes with the meshes of all four grids, and read by sendToParts and
    /// previewShapes.
    /// </summary>
    [HideInInspector]
    public CircleMesh[] generatedShapes; 

    [Group("Generate"), Inspect(2)]
    public void generateShapes () {

        // Example: shapeMap {"110", "020"} becomes {{1,1,0},{0,2,0}}.
        int[][] shapeMapInt = new int [shapeMap.Length][];
        
        for (int i = 0; i < shapeMap.Length; i++) {
            shapeMapInt[i] = stringToDigits(shapeMap[i]);
        }

        // Each copy is rotateArray applied to the one before, giving four grids in all.
        int[][] rotatio90 = shapeMapInt.rotateArray();
        int[][] rotatio180 = rotatio90.rotateArray();
        int[][] rotatio270 = rotatio180.rotateArray();

        shapeMapInt.printMatrix();
        rotatio90.printMatrix();
        rotatio180.printMatrix();
        rotatio270.printMatrix();

        List<CircleMesh> allSubmeshes = new List<CircleMesh>();

        // The four calls differ only in grid, UV rotation (0, -90, 180, -270 degrees), name
        // postfix and colour index, so meshes from different grids are told apart by name and
        // vertex colour.
        allSubmeshes.AddRange(createShapes(shapeMapInt, stepCount, 1, height, tickness, normals,0, "_0", 0));
        allSubmeshes.AddRange(createShapes (rotatio90, stepCount, 1, height, tickness, normals,-90, "_1", 1));
        allSubmeshes.AddRange(createShapes (rotatio180, stepCount, 1, height, tickness, normals, 180, "_2", 2));
        allSubmeshes.AddRange(createShapes (rotatio270, stepCount, 1, height, tickness, normals,-270, "_3",  3));

        generatedShapes = allSubmeshes.ToArray();
    }

    [Group("Generate"), Inspect(6)]
    public void sendToParts () {

        int [][] shapeMapInt = new int [shapeMap.Length][];

        for (int i = 0; i < shapeMap.Length; i++) {
            shapeMapInt[i] = stringToDigits(shapeMap[i]);
        }
        Dictionary<int, Vector2> offset = new Dictionary<int, Vector2>();
        HashSet<int> ids = new HashSet<int>();

        // Gives each id its smallest row and column, used below to make positions relative.
        getInfoFromShapeMap(shapeMapInt, ref offset, ref ids);

        Dictionary<int, List<Vector2>> partsPositions = new Dictionary<int, List<Vector2>>();

        var parts = new PartDictionary();

        for (int i = 0; i < shapeMapInt.Length; i++) {
            for (int j = 0; j < shapeMapInt[i].Length; j++) {
                int id = shapeMapInt[i][j];
                
                if (id != 0) {
                    if (!partsPositions.ContainsKey(id)) {
                        partsPositions.Add(id, new List<Vector2>());
                    }
                    // x is column minus the id's smallest column, y is row minus its smallest row:
                    // cells (row 2, col 5) and (row 3, col 4) of one id give (1,0) and (0,1).
                    partsPositions[id].Add(new Vector2(j - offset[id].y, i - offset[id].x));
                }
            }
        }

        foreach (var item in partsPositions) {
            List<Mesh> mesh = new List<Mesh>();
            List<Mesh[][]> front= new List<Mesh[][]>();
            List<Mesh[][]> rear = new List<Mesh[][]>();
            List<Mesh[][]> top= new List<Mesh[][]>();
            
            // Without generatedShapes each part still gets its positions, but with empty mesh
            // arrays.
            if (generatedShapes != null) {
            foreach (var circleMeshMulti in generatedShapes) {
                // Collects the meshes of this id from all four grids; the trailing underscore
                // keeps "shape_1_" from being found in "shape_12_0".
                if (circleMeshMulti.name.Contains("shape_"+item.Key+"_")) {
                    mesh.Add(circleMeshMulti.mesh);
                    front.Add(circleMeshMulti.frontParts.multiToJagged());
                    circleMeshMulti.frontParts.multiToJagged().printMatrix();
                    rear.Add(circleMeshMulti.rearParts.multiToJagged());
                    top.Add(circleMeshMulti.topParts.multiToJagged());
                }
            }
            }
            parts.Add(item.Key, new Part(item.Key, item.Value.ToArray(), mesh.ToArray(), front.ToArray(), rear.ToArray(), top.ToArray()));
        }

        Parts.Instance.parts = parts;

    }

    [Group("Testing", 0), Inspect]
    public void previewTube () {
        testGenerate();
        deletePreview();
        // A template object is built once, cloned for every segment and then destroyed; the clones
        // share its mesh and materials.
        GameObject cube = new GameObject("cube",typeof(MeshRenderer), typeof(MeshFilter));
        cube.GetComponent<MeshFilter>().sharedMesh = mesh;
        cube.GetComponent<MeshRenderer>().sharedMaterials = materials;

        for (int h = 0; h < numOfTestLines; h++) {
            for (int i = 0; i < stepCount; i++) {
                // Row h sits h units up and segment i is turned i*360/stepCount degrees about Y,
                // so stepCount copies close one ring; e.g. stepCount 24 and i 5 give 75 degrees.
                GameObject _cube = Instantiate(cube, Vector3.up * h, Quaternion.Euler(0, i * 360f/stepCount, 0));
                _cube.transform.parent = transform;
                preview.Add(_cube);
            }
        }
        
        DestroyImmediate(cube);
    }

    public void testGenerate () {
        mesh = generate (stepCount, 1, height, tickness, normals, SideMask.All, UVOffset);

        // Scales all UVs by 1/7 with zero offset, so the segment maps into the first seventh of
        // the texture on each axis.
        mesh = ManipulateUV(mesh, new Vector2(1/7f, 1/7f), Vector2.zero, 0, scaleOffset:true);

        MeshFilter meshfilter = GetComponent<MeshFilter>();
        // Only applied when this object also has a MeshFilter.
        if (meshfilter != null) meshfilter.mesh = mesh;
    }

    [Group("Testing", 0), Inspect()]
    public void previewShapes () { 
        deletePreview();

        // Needs generatedShapes from generateShapes; shape i is placed i units up and turned 12*i
        // degrees about Y.
        for (int i = 0; i < generatedShapes.Length; i++) {
            GameObject cube = new GameObject("cube", typeof(MeshRenderer), typeof(MeshFilter));
            cube.GetComponent<MeshFilter>().sharedMesh = generatedShapes[i].mesh;
            cube.GetComponent<MeshRenderer>().sharedMaterials = materials;
            cube.transform.parent = transform;
            cube.transform.position = Vector3.up * 1f * i;
            cube.transform.eulerAngles = new Vector3(0, 12 * i, 0);
            preview.Add(cube);

        }
    }

    [Group("Testing", 0), Inspect]
    public void deletePreview () {
        // The list is cleared, so later calls don't try again to destroy objects that are already
        // gone.
        foreach (var item in preview) {
            DestroyImmediate(item);
        }
        preview.Clear();
    }

    /// <summary>
    /// Subtracts the code of '0' from each character and takes 7 more off values above 9, so digits
    /// give 0 to 9 and uppercase letters 10 to 35: "1A0" becomes {1, 10, 0}. Other characters are
    /// kept as they come out, e.g. a space gives -16.
    /// </summary>
    public static int[] stringToDigits (string num) {

        List<int> all = new List<int>();

        foreach (var ch in num)
        {
            int value = ((int) ch) - ((int) '0');
            if (value > 9) value = value - 7;
            all.Add(value);
        }

        return all.ToArray();
    }

    /// <summary>
    /// Number of rings previewTube stacks, one unit apart.
    /// </summary>
    [Group("Testing", -1)]
    public int numOfTestLines = 3;

    /// <summary>
    /// Shared by every object the preview methods create.
    /// </summary>
    [Group("Testing", 0)]
    public Material[] materials;

    /// <summary>
    /// Objects made by previewTube and previewShapes, destroyed by deletePreview.
    /// </summary>
    List<GameObject> preview = new List<GameObject>();
    /// <summary>
    /// Inset of every UV corner in generate; 0.05 keeps UVs between 0.05 and 0.95.
    /// </summary>
    [Group("Generate")]
    public float UVOffset = 0.05f;

    /// <summary>
    /// Cells of this id also have their front, back and top pieces written into circlePartFront,
    /// circlePartBack and circlePartTop by createShapes; the default 0 never matches, because id 0
    /// cells are skipped.
    /// </summary>
    public int idOfCirclePart = 0;

    /// <summary>
    /// Created on first use by createShapes when idOfCirclePart matches a shape id.
    /// </summary>
    public Mesh circlePartFront;
    public Mesh circlePartTop;
    public Mesh circlePartBack;


    /// <summary>
    /// Generates one mesh per SideMask side so that each can be placed, coloured and UV-mapped on
    /// its own, then passes the per-step angle on; e.g. stepCount 24 gives 15 degrees between
    /// columns.
    /// </summary>
    public CircleMesh[] createShapes (int[][] shape, int stepCount, float width, float height, float tickness, NormalsEdit effect, float UVRotation, string namePostfix, int colorIndex) {
        
        Mesh left = generate (stepCount, width, height, tickness, effect, SideMask.Left, UVoffset : UVOffset);
        Mesh right = generate (stepCount, width, height, tickness, effect, SideMask.Right, UVoffset : UVOffset);
        Mesh top = generate (stepCount, width, height, tickness, effect, SideMask.Top, UVoffset : UVOffset);
        Mesh bottom = generate (stepCount, width, height, tickness, effect, SideMask.Bottom, UVoffset : UVOffset);
        Mesh front = generate (stepCount, width, height, tickness, effect, SideMask.Front, UVoffset : UVOffset);
        Mesh back = generate (stepCount, width, height, tickness, effect, SideMask.Back, UVoffset : UVOffset);
    
        float angle = 360f/stepCount;
        
        return createShapes(shape, angle, height, left, right, top, bottom, front, back, UVRotation, namePostfix, colorIndex);
    }



    /// <summary>
    /// Full segment with all six sides and the default UV inset of 0.05.
    /// </summary>
    public static Mesh generate (int stepCount, float width, float height, float tickness, NormalsEdit effect) {
        return generate(stepCount, width, height, tickness, effect, SideMask.All);
    }

    /// <summary>
    /// Collects every id in the grid, 0 included, and for each the smallest row (x) and smallest
    /// column (y) where it appears; e.g. id 3 at (row 2, col 5) and (row 4, col 1) gets offset (2,
    /// 1).
    /// </summary>
    private void getInfoFromShapeMap (int[][] shape, ref Dictionary<int, Vector2> offset, ref HashSet<int> ids) {
        
        for (int i = 0; i < shape.Length; i++) {
            for (int j = 0; j < shape[i].Length; j++) {
                    
                    ids.Add(shape[i][j]);
                    // The first sighting seeds the entry with its own row and column; later cells
                    // can only lower it.
                    Vector2 off = offset.ContainsKey(shape[i][j]) ? offset[shape[i][j]] : new Vector2(i, j);
                    
                    off.x = Mathf.Min(off.x, i);
                    off.y = Mathf.Min(off.y, j);

                    offset[shape[i][j]] = off;
            }
        }
    }

    /// <summary>
    /// Rows become height steps and columns become angle steps, both counted from each id's
    /// bounding-box corner. Front and back pieces go on every cell, and top, bottom and side pieces
    /// only where the neighbour has another id or lies off the map. All pieces of an id are merged
    /// into one mesh named shape_&lt;id&gt;&lt;namePostfix&gt;.
    /// </summary>
    public CircleMesh[] createShapes (int[][] shape, float angle, float height, Mesh left, Mesh right, Mesh top, Mesh bottom, Mesh front, Mesh back, float uvRotation, string namePostfix, int colorIndex) {

        List<CircleMesh> submeshes = new List<CircleMesh>();

        Dictionary<int, Vector2> offset = new Dictionary<int, Vector2>();
        HashSet<int> ids = new HashSet<int>();

        getInfoFromShapeMap (shape, ref offset, ref ids);

        // One temporary transform is moved to each cell and its localToWorldMatrix copied into
        // every CombineInstance; it is destroyed after all ids are done.
        Transform helper = new GameObject("generatorhelper").GetComponent<Transform>();
        helper.position = Vector3.zero;
        helper.rotation = Quaternion.identity;

        // Both UV axes are scaled by 1 over the width of row 0, so cells get square tiles; a
        // 4-wide map gives tiles of 0.25.
        Vector2 UVscale = new Vector2(1f/shape[0].Length, 1f/shape[0].Length);

        foreach (var id in ids) {
            
            // Id 0 marks empty cells and gets no mesh.
            if (id != 0) {

                Mesh mesh = new Mesh();
                List<CombineInstance> combine = new List<CombineInstance>();
                mesh.name = "shape_"+id + namePostfix;

                // lastRow and lastColumn guard every neighbour lookup below; the map must be
                // rectangular, because every row is bounded by the width of row 0.
                int lastRow = shape.Length-1;
                int lastColumn = shape[0].Length - 1;

                CircleMesh circleMesh = new CircleMesh();
                // Part grids are 4 by 4 and indexed [column offset, row offset], so an id may span
                // at most four columns and four rows from its corner.
                circleMesh.frontParts = new Mesh[4,4];
                circleMesh.rearParts = new Mesh[4,4];
                circleMesh.topParts = new Mesh[4,4];

                // colorIndex 0, 1, 2, 3 gives vertex colours (0,0,1), (0,1,1), (1,0,1), (1,1,1),
                // one per rotated grid.
                Color color = new Color((colorIndex > 1 ? 1 : 0),(colorIndex % 2), 1);

                front = front.SetVertexColor(color);
                back = back.SetVertexColor(color);
                top = top.SetVertexColor(color);

                bottom = bottom.SetVertexColor(color);
                left = left.SetVertexColor(color);
                right = right.SetVertexColor(color);


            for (int i = 0; i < shape.Length; i++) {
                for (int l = 0; l < shape[i].Length; l++) {

                            if (shape[i][l] == id) {
                                
                            // Example: height 1, angle 15, cell (row 3, col 6) with offset (2, 4)
                            // lands 1 unit up and turned 30 degrees.
                            helper.position = new Vector3(0, height*(i-offset[id].x), 0);
                            helper.eulerAngles = new Vector3(0, angle*(l-offset[id].y), 0);
                            // The tile is picked by the cell's absolute column and row;
                            // ManipulateUV multiplies it by UVscale, so in a 4-wide map cell (row
                            // 1, col 2) starts at (0.5, 0.25) before uvRotation turns it about the
                            // UV origin.
                            Vector2 UVoffset = new Vector2(l, i);
                            CombineInstance combin = new CombineInstance();
                            Vector2 posInShape = new Vector2(l-offset[id].y, i-offset[id].x);
                            combin.mesh = ManipulateUV(front, UVscale, UVoffset, uvRotation);
                            combin.transform = helper.localToWorldMatrix;
                        
                            
                            // CombineInstance is a struct, so Add stores a copy and reusing combin
                            // for the next piece leaves this entry unchanged.
                            combine.Add(combin);
                            circleMesh.frontParts[(int)posInShape.x,(int)posInShape.y] = combin.mesh;

                            if (idOfCirclePart == id) {
                                if (circlePartFront == null) circlePartFront = new Mesh();
                                circlePartFront.CombineMeshes(new CombineInstance[1]{combin});
                            }


                            
                            
                            combin.mesh = ManipulateUV(back, UVscale, UVoffset, uvRotation);
                            combin.transform = helper.localToWorldMatrix;
                            
                        
                            combine.Add(combin);
                            circleMesh.rearParts[(int)posInShape.x,(int)posInShape.y] = combin.mesh;
                            
                            if (idOfCirclePart == id) {
                                if (circlePartBack == null) circlePartBack = new Mesh();
                                circlePartBack.CombineMeshes(new CombineInstance[1]{combin});
                            }
                            
                            // Row i+1 is one height step above row i, so a top face is added when
                            // no same-id cell lies above. topR and topL read the neighbours at l+1
                            // and l-1: -1 when that cell has another id or is off the map, 1 when
                            // it matches and so does the cell diagonally above it, else 0. The ||
                            // and && order keeps every index inside the map.
                            if (i == lastRow || shape[i+1][l] != id) {


                                int topR = (l == lastColumn || shape[i][l+1] != id ? -1 :(i < lastRow && shape[i+1][l+1] == id? 1 : 0));
                                int topL = (l == 0 || shape[i][l-1] != id ? -1 :(i < lastRow && shape[i+1][l-1] == id? 1 : 0));

                                // The pair picks the tile and mirroring; copy:true leaves the
                                // shared top mesh unchanged for later cells.
                                Vector4 offset4 = edgeToTextureOffset(topR, topL);
                                combin.mesh = ManipulateUVEdge(top, UVscale, offset4, copy:true);

                                combin.transform = helper.localToWorldMatrix;
                                combine.Add(combin);

                                if (idOfCirclePart == id) {
                                if (circlePartTop == null) circlePartTop = new Mesh();
                                circlePartTop.CombineMeshes(new CombineInstance[1]{combin});
                            }
                                circleMesh.topParts[(int)posInShape.x,(int)posInShape.y] = combin.mesh;
                            }




                            // Boundary at column l-1 (or at l 0) gets the mesh passed as right;
                            // botL and topL read the cells below and above by the same -1/0/1
                            // rule, with diagonals towards l-1.
                            if (l == 0 || shape[i][l-1] != id) {

                                int botL = (i == 0 || shape[i-1][l] != id ? -1 :(l > 0 && shape[i-1][l-1] == id? 1 : 0));
                                int topL = (i == lastRow || shape[i+1][l] != id ? -1 :(l > 0 && shape[i+1][l-1] == id? 1 : 0));

                                Vector4 offset4 = edgeToTextureOffset(botL, topL);
                                combin.mesh = ManipulateUVEdge(right, UVscale, offset4, copy : true);

                                combin.transform = helper.localToWorldMatrix;
                                combine.Add(combin);
                                
                            }

                            // Boundary at column l+1 gets the left mesh, with diagonals towards
                            // l+1; setting w to -1 after edgeToTextureOffset mirrors v for this
                            // piece.
                            if (l == lastColumn || shape[i][l+1] != id) {
                                
                                int botR = (i == 0 || shape[i-1][l] != id ? -1 : (l < lastColumn && shape[i-1][l+1] == id ? 1 : 0));
                                int topR = (i == lastRow || shape[i+1][l] != id ? -1 : (l < lastColumn && shape[i+1][l+1] == id ? 1 : 0));

                                Vector4 offset4 = edgeToTextureOffset(botR, topR);
                                offset4.w = -1;
                                combin.mesh = ManipulateUVEdge(left, UVscale, offset4, true);

                                combin.transform = helper.localToWorldMatrix;
                                combine.Add(combin);
                            }
                            
                            // Bottom face where no same-id cell lies below; botR and botL follow
                            // the top-face rule with the diagonals below.
                            if (i == 0 || shape[i-1][l] != id) {
                                
                                int botR = (l == lastColumn || shape[i][l+1] != id ? -1 : (i > 0 && shape[i-1][l+1] == id ? 1 : 0));
                                int botL = (l == 0 || shape[i][l-1] != id ? -1 : (i > 0 && shape[i-1][l-1] == id ? 1 : 0));
                                
                                Vector4 offset4 = edgeToTextureOffset(botR, botL);
                                combin.mesh = ManipulateUVEdge(bottom, UVscale, offset4, true);

                                combin.transform = helper.localToWorldMatrix;
                                combine.Add(combin);
                            }
                        }
                    }
                }

                // Pieces are merged with their matrices into one submesh, and bounds are
                // recalculated afterwards.
                mesh.CombineMeshes(combine.ToArray());
                mesh.RecalculateBounds();

                circleMesh.mesh = mesh;
                submeshes.Add(circleMesh);
            }
        }

        DestroyImmediate(helper.gameObject);

        return submeshes.ToArray();
    }

    /// <summary>
    /// Scales each UV, then adds the offset, and finally rotates the result by rotAngle degrees
    /// about the UV origin; with scaleOffset the offset is first multiplied by scale, so it counts
    /// in tiles. Example: scale 0.25, offset (2, 1), rotAngle -90 turn UV (1, 0) into (0.75, 0.25)
    /// and then (0.25, -0.75). With copy false the given mesh is changed.
    /// </summary>
    public static Mesh ManipulateUV (Mesh mesh, Vector2 scale, Vector2 offset, float rotAngle = 0, bool copy = true, bool scaleOffset = true) {

        Mesh cMesh = copy ? mesh.copyMesh() : mesh;

        if (scaleOffset) {
            offset = Vector2.Scale(offset, scale);
        }

        Vector2[] newUV = cMesh.uv;
        
        for (int i = 0; i < newUV.Length; i++) {
            newUV[i] = Vector2.Scale(newUV[i], scale) + offset;
            newUV[i] = Quaternion.AngleAxis(rotAngle, Vector3.forward) * newUV[i];
        }

        cMesh.uv = newUV;

        return cMesh;
    }

    /// <summary>
    /// x and y of offset give the tile column and row, multiplied by scale; z or w equal to 1 keeps
    /// u or v, any other value mirrors it as 1 minus the coordinate before scaling. Example: scale
    /// 1/7 and (0, 6, -1, 1) turn UV (0.2, 0.3) into about (0.114, 0.9).
    /// </summary>
    public static Mesh ManipulateUVEdge (Mesh mesh, Vector2 scale, Vector4 offset, bool copy = true) {

        Mesh cMesh = copy ? mesh.copyMesh(): mesh;

        Vector2 offset2d = new Vector2(offset.x*scale.x, offset.y * scale.y); 

        Vector2[] newUV = cMesh.uv;
        
        for (int i = 0; i < newUV.Length; i++) {
            
            newUV[i] = Vector2.Scale(new Vector2(offset.z==1 ? newUV[i].x : 1-newUV[i].x, offset.w==1 ? newUV[i].y : 1-newUV[i].y), scale) +offset2d;
        }

        cMesh.uv = newUV;

        return cMesh;
    }

    /// <summary>
    /// Builds one wall segment of a regular stepCount-sided ring whose sides are width long,
    /// tickness deep and height tall, with only the sides chosen by side.
    /// </summary>
    public static Mesh generate (int stepCount, float width, float height, float tickness, NormalsEdit effect, SideMask side, float UVoffset = 0.05f) {
        Mesh mesh = new Mesh();

        // angle is the base angle of the isosceles triangle from the axis to one side, and m its
        // height, the distance from the axis to the middle of the side; stepCount 4 and width 1
        // give angle 45 and m 0.5.
        double angle = (180-360d/stepCount)/2;
        double m = System.Math.Tan(angle*Mathf.Deg2Rad) * width / 2;

        // Chord width grows in proportion to radius, so the outer and inner faces span the same
        // angle; with m 0.5 and tickness 0.2, outer is 1.2 and inner 0.8.
        float offsetX_outer = (float)(width*(m+tickness/2)/m);
        float offsetX_inner = (float)(width*(m-tickness/2)/m);

        // Mesh points position

        Vector3[] vertices = {
            new Vector3((float)(m+tickness/2), 0, -offsetX_outer/2),
            new Vector3((float)(m+tickness/2), 0, +offsetX_outer/2),
            new Vector3((float)(m+tickness/2), height, -offsetX_outer/2),
            new Vector3((float)(m+tickness/2), height, +offsetX_outer/2),

            new Vector3((float)(m-tickness/2), 0, -offsetX_inner/2),
            new Vector3((float)(m-tickness/2), 0, +offsetX_inner/2),
            new Vector3((float)(m-tickness/2), height, -offsetX_inner/2),
            new Vector3((float)(m-tickness/2), height, +offsetX_inner/2)
        };


        // Mesh submesh definition

        List<Vector3> v = new List<Vector3>();
        // Vertices 0 to 3 form the outer face at radius m+tickness/2 and 4 to 7 the inner face;
        // within each, even indices lie at -z, odd at +z, and the second pair is at the top. Each
        // enabled side appends its own four corners, and i counts vertices so far so its triangle
        // indices point into that block.
        List<int> t = new List<int>();

        List<Vector3> n = new List<Vector3>();
        List<Vector2> u = new List<Vector2>();

        // Normals
        Vector3 topLeft = Quaternion.Euler(0, 360f/stepCount/2f, 0) * Vector3.right + effect.top + effect.left;
        // Corner normals are Vector3.right (Vector3.left for the inner face) turned half a step
        // about Y, one way per edge, so they match the neighbouring segment's normals at the
        // shared edge once segments are rotated into place; the NormalsEdit vectors are then
        // added.
        Vector3 topRight = Quaternion.Euler(0, -360f/stepCount/2f, 0) * Vector3.right + effect.top + effect.right;

        Vector3 bottomLeft = Quaternion.Euler(0, 360f/stepCount/2f, 0) * Vector3.right + effect.bottom + effect.left;
        Vector3 bottomRight = Quaternion.Euler(0, -360f/stepCount/2f, 0) * Vector3.right + effect.bottom + effect.right;

        Vector3 topLeft_back = Quaternion.Euler(0, 360f/stepCount/2f, 0) * Vector3.left + effect.top + effect.left;
        Vector3 topRight_back = Quaternion.Euler(0, -360f/stepCount/2f, 0) * Vector3.left + effect.top + effect.right;

        Vector3 bottomLeft_back = Quaternion.Euler(0, 360f/stepCount/2f, 0) * Vector3.left + effect.bottom + effect.left;
        Vector3 bottomRight_back = Quaternion.Euler(0, -360f/stepCount/2f, 0) * Vector3.left + effect.bottom + effect.right;

        Vector3 normaltop = Vector3.up;
        Vector3 normalbottom = Vector3.down;
        Vector3 normalleft = Vector3.back;
        Vector3 normalright = Vector3.forward;

        //UV-map uses the offset from the left bottom corner as a parameter instead of right top corner as in every other program...
        Vector2 tr = new Vector2(1-UVoffset, UVoffset);
        Vector2 tl = new Vector2(UVoffset, UVoffset);

        // Every face uses these four inset corners in the same order, so each maps onto the whole
        // tile less a UVoffset margin.
        Vector2 br = new Vector2(1-UVoffset, 1-UVoffset);
        Vector2 bl = new Vector2(UVoffset, 1-UVoffset);

        // Front - back - bottom - left - right - top
        int i = 0;

        // Front
        if (side.front) {
            v.AddRange(new Vector3[] {
                vertices[0],
                vertices[1],
                vertices[2],
                vertices[3]
            });

            // Front is always added first, so its indices need no +i.
            t.AddRange(new int[]{
                1, 0, 2,
                1, 2, 3
            });

            n.AddRange(new Vector3[] {
                bottomLeft,
                bottomRight,
                topLeft, 
                topRight
            });

            u.AddRange(new Vector2[] {
                tr, tl, br, bl
            });

            i+= 4;
        }
        
        // Back
        if (side.back) {
            v.AddRange(new Vector3[] {
                vertices[4],
                vertices[5],
                vertices[6],
                vertices[7]
            });

            t.AddRange(new int[]{
                1+i, 2+i, 0+i,
                1+i, 3+i, 2+i
            });

            n.AddRange(new Vector3[] {
                bottomLeft_back,
                bottomRight_back,
                topLeft_back, 
                topRight_back
            });

            u.AddRange(new Vector2[] {
                tr, tl, br, bl
            });


            i+= 4;
        }


        // Bottom
        if (side.bottom) {
            v.AddRange(new Vector3[] {
                vertices[0],
                vertices[1],
                vertices[4],
                vertices[5],
            });

            t.AddRange(new int[]{
                 0+i, 1+i, 2+i, 
                 3+i, 2+i, 1+i
            });

            // Bottom, side and top corners take the average of the corner normal and the face
            // normal.
            n.AddRange(new Vector3[] {
                (bottomLeft + normalbottom)/2,
                (bottomRight + normalbottom)/2,
                (bottomLeft_back + normalbottom)/2, 
                (bottomRight_back + normalbottom)/2
            });

            u.AddRange(new Vector2[] {
                tr, tl, br, bl
            });

            i+= 4;
        }

        // Left
        if (side.left) {
            v.AddRange(new Vector3[] {
                vertices[0],
                vertices[2],
                vertices[4],
                vertices[6],
            });

            t.AddRange(new int[]{
                1+i, 0+i, 2+i, 
                2+i, 3+i, 1+i
            });

             // The inner corners of the side faces use only the face normal.
             n.AddRange(new Vector3[] {
                (bottomLeft + normalleft)/2,
                (topLeft + normalleft)/2,
                normalleft,
                normalleft,
            });
             u.AddRange(new Vector2[] {
                tr, tl, br, bl
            });

            i+= 4;
        }

        // Right
        if (side.right) {
            v.AddRange(new Vector3[] {
                vertices[1],
                vertices[3],
                vertices[5],
                vertices[7],
            });

            t.AddRange(new int[]{
                 0+i, 1+i, 2+i, 
                 3+i, 2+i, 1+i
            });
             n.AddRange(new Vector3[] {
                (bottomRight + normalright)/2,
                (topRight + normalright)/2,
                normalright,
                normalright,
            });
            u.AddRange(new Vector2[] {
                tr, tl, br, bl
            });

            i+= 4;
        }
        
        // Top
        if (side.top) {
            v.AddRange(new Vector3[] {
                vertices[2],
                vertices[3],
                vertices[6],
                vertices[7],
            });

            t.AddRange(new int[]{
                 1+i, 0+i, 2+i, 
                 2+i, 3+i, 1+i
            });

            n.AddRange(new Vector3[] {
                (topLeft + normaltop)/2,
                (topRight + normaltop)/2,
                (topLeft_back + normaltop)/2,
                (topRight_back + normaltop)/2
            });
            u.AddRange(new Vector2[] {
                tr, tl, br, bl
            });
        }


        // The mesh has a single submesh; if side selects no face it is empty.
        mesh.SetVertices(v);
        mesh.SetTriangles(t, 0);
        mesh.SetNormals(n);
        mesh.SetUVs(0, u);

        return mesh;
    }

    /// <summary>
    /// Maps two neighbour states, each -1 (missing), 0 (present) or 1 (present with a matching
    /// diagonal), to a tile column and row in x and y and mirror flags in z and w for
    /// ManipulateUVEdge. All nine pairs of these values are listed, so Vector4.zero is returned
    /// only for other inputs. (1, -1) reuses the tile of (-1, 1) with z 1, i.e. without the u
    /// mirror.
    /// </summary>
    public static Vector4 edgeToTextureOffset (int left, int right) {

        if (left == -1 && right == -1) return new Vector4(0, 6, -1, 1); // bottom left
        if (left == -1 && right == 0) return new Vector4(1, 6, -1, 1); //bottom middle
        if (left == 0 && right == 0) return new Vector4(2, 6, -1, 1); //middle 
        if (left == 0 && right == -1) return new Vector4(3, 6, -1, 1); //middle left - good
        if (left == -1 && right == 1) return new Vector4(4, 6, -1, 1); //buttom middle up

        if (left == 1 && right == 1) return new Vector4(5, 6, -1, 1); //middle - good
        if (left == 1 && right == 0) return new Vector4(6, 6, -1, 1); //middle left up
        if (left == 1 && right == -1) return new Vector4(4, 6, 1, 1); //bottom middle
        if (left == 0 && right == 1) return new Vector4(1, 5, -1, 1); //middle right up

        return Vector4.zero;

    }

    void Start () {
        
    }

    void Update () {
        
    }

    /// <summary>
    /// Offsets added in generate: top or bottom by corner height, left or right by corner side.
    /// </summary>
    [System.Serializable]
    public struct NormalsEdit {
        public Vector3 top;
        public Vector3 bottom;
        public Vector3 left;
        public Vector3 right;
    }
}
