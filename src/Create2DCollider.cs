/*
 * Builds a 2D collider shape from the alpha channel of the object's 64 by 64 sprite texture. A
 * bake starts when BAKE is set, either in Update, which also runs in the editor, or through the
 * isBake setter. The bake first keeps only the chosen collider type. It then scans texels and
 * traces the outline of each opaque region. The point lists are thinned and the texel coordinates
 * converted to local units. Each surviving outline becomes one path of a PolygonCollider2D, or one
 * EdgeCollider2D of its own. The visited grid wasWeHeare is shared by the scan and the tracer, so
 * a region already traced, together with its bounding box, is not started again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[ExecuteInEditMode]
public class Create2DCollider : MonoBehaviour
{
    /// <summary>
    /// Stride of the texel scan in RefreshPoligonCollider and of each move in GetBorderPath. A
    /// value of 1 tests every texel; larger values skip rows and columns.
    /// </summary>
    [Range(1, 64)]
    public int stepInPixels = 1;
    /// <summary>
    /// Texels with alpha below this count as empty, and the scan starts a trace only at alpha at or
    /// above it, so both tests agree.
    /// </summary>
    [Range(0.01f, 0.99f)]
    public float alfaValue = 0.1f;

    public ColliderType typeOfUseCollider = ColliderType.PolygonCollider;

    /// <summary>
    /// While this is true, Update bakes. With autoBreakUpdateBake it bakes once and clears itself;
    /// without it, it rebakes every frame.
    /// </summary>
    public bool BAKE = true;
    public bool autoBreakUpdateBake = true;
    private bool compliteBake = false;

    public bool isCompliteBake { get { return compliteBake; } private set { compliteBake = value; } }

    /// <summary>
    /// Setting this to true bakes at once. Bake clears BAKE first, so Update does not bake the same
    /// request a second time.
    /// </summary>
    public bool isBake
    {
        get { return BAKE; }

        set
        {
            BAKE = value;
            if (BAKE)
                Bake();
        }
    }

    private void Bake()
    {
        BAKE = false;
        // isCompliteBake reads false while a bake runs and true once it has finished.
        compliteBake = false;
        ChecSelectedCollider();
        RefreshPoligonCollider();
        compliteBake = true;
    }

    /// <summary>
    /// Minimum spacing, in texels, used by RemoveClosePoints. It applies before coordinates are
    /// scaled to units.
    /// </summary>
    const float threshold = 5;

    /// <summary>
    /// Visited flags for a 64 by 64 texture, indexed the same way as the texture array.
    /// RefreshPoligonCollider allocates them fresh for each bake. wasWeHeareLocal is the working
    /// copy that GetBorderPathBug writes into before committing.
    /// </summary>
    public bool[][] wasWeHeare = new bool[64][]; // bool[x][y]
    bool[][] wasWeHeareLocal = new bool[64][]; // bool[x][y]
    public bool sorted = false;

    public bool showDebugInfo = false;

    public bool savePrafab = false;

    void Update()
    {
        if (BAKE)
        {
            ChecSelectedCollider();
            RefreshPoligonCollider();
            if (autoBreakUpdateBake)
                BAKE = false;
            compliteBake = true;
        }
    }

    /// <summary>
    /// Wraps a direction index after one turn: 4 becomes 0 and -1 becomes 3. That covers the plus
    /// or minus 1 turns the tracer makes.
    /// </summary>
    int normalizeDir(int dir)
    {
        if (dir > 3)
        {
            return 0;
        }
        else if (dir < 0)
        {
            return 3;
        }
        return dir;
    }

    /// <summary>
    /// Cells outside the array count as empty, so a shape touching the texture edge is outlined
    /// along that edge. length serves as both width and height, so the grid is taken to be square.
    /// </summary>
    bool IsEmpty(int x, int y, Color[][] array, int length)
    {

        return (x < 0 || y < 0 || x >= length || y >= length || array[x][y].a < alfaValue);
    }

    /// <summary>
    /// Square-tracing walk. From the start texel it turns one way on an empty cell and the other
    /// way on a filled one, moving one texel at a time. It stops on return to the start or after
    /// 2500 steps. A point is recorded each time the walk steps from an empty cell into a filled
    /// one. It returns null on reaching a texel marked by an earlier trace.
    /// </summary>
    Vector2[] GetBorderPathBug(int startPX, int startPY, Color[][] colorMas)
    {
        List<Vector2> list = new List<Vector2>();

        int minX, maxX, minY, maxY;
        minX = maxX = startPX;
        minY = maxY = startPY;
        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 64; y++)
            {
                // Work on a copy, so that a null return leaves the shared grid untouched.
                wasWeHeareLocal[x][y] = wasWeHeare[x][y];
			}
		}

        // Index 0 steps +1 in the second coordinate and index 1 steps +1 in the first; 2 and 3 are
        // the opposites. str is only a list of labels.
        int[,] dir = { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 } };
        string[] str = { "right", "up", "left", "down" };

        bool exit = false;
        int count = 0;
        int dirCounter = 1;

        int posX = startPX;
        int posY = startPY;

        int n = colorMas.Length;

        // Here 1 means the current cell is filled and 0 means empty. Starting wasEmpty at 0 makes
        // the filled start texel the first point recorded.
        int isEmptyWeNow = 1;
        int wasEmpty = 0;

        while (!exit)
        {
            count++;
            if (count > 2500)
            {
                DebugMessage("count>2500");
                break;
            }

            if (IsEmpty(posX, posY, colorMas, n))
            {
                isEmptyWeNow = 0;
            }
            else { isEmptyWeNow = 1; }

            if (isEmptyWeNow != wasEmpty && isEmptyWeNow == 1 && !list.Contains(new Vector2(posX, posY)))
            {
                if (wasWeHeare[posX][posY])
                {
                    return null;
                }
                list.Add(new Vector2(posX, posY));

                wasWeHeareLocal[posX][posY] = true;

                if (minX > posX)
                    minX = posX;
                if (minY > posY)
                    minY = posY;

                if (maxX < posX)
                    maxX = posX;
                if (maxY < posY)
                    maxY = posY;
            }
            wasEmpty = isEmptyWeNow;

            // An empty cell turns the walk to the next direction index and a filled cell to the
            // previous one. For example, from index 1 on a filled texel the walk turns to 0 and
            // moves +1 in the second coordinate.
            if (isEmptyWeNow == 0)
            {
                dirCounter = normalizeDir(dirCounter + 1);
            }
            else
            {
                dirCounter = normalizeDir(dirCounter - 1);
            }

            posX = posX + dir[dirCounter, 0];
            posY = posY + dir[dirCounter, 1];

            if (posX == startPX && posY == startPY)
            {
                exit = true;
            }
        }

        foreach (var item in list)
        {
            DebugMessage(item);
        }

        // The whole bounding box of the outline is marked visited. Later scans therefore start no
        // new trace inside it, including any other opaque area that lies within the box.
        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                wasWeHeareLocal[i][j] = true;
            }
        }
        for (int i = 0; i < 64; i++)
        {
            for (int j = 0; j < 64; j++)
            {
                wasWeHeare[i][j] = wasWeHeareLocal[i][j];
            }
        }

        DebugMessage("Before optimize:" + list.Count);
        // Thin straight runs along the first coordinate and then the second, then drop points
        // closer together than threshold.
        list = DeletePointInOneLine(list, new Vector2(1, 0));
        list = DeletePointInOneLine(list, new Vector2(0, 1));
        list = RemoveClosePoints(list);
        DebugMessage("After optimize:" + list.Count);
        return list.ToArray();
    }

    /// <summary>
    /// Alternative outline walk that moves by stepInPixels. It tests the four sides of the current
    /// point in a fixed order and moves diagonally or straight onto a filled texel. It stops on a
    /// repeated point, on return to the start, or after 500 steps. It marks only the points it
    /// records.
    /// </summary>
    Vector2[] GetBorderPath(int startPX, int startPY, Color[][] colorMas)
    {
        var list = new List<Vector2>();

        list.Add(new Vector2(startPX, startPY));
        wasWeHeare[startPX][startPY] = true;

        bool hasMoved = false;
        bool isBackAtStart = false;
        int goingX = startPX;
        int goingY = startPY;
        int n = colorMas.Length;

        int count = 0;

        while (!isBackAtStart)
        {
            count++;
            if (count > 500)
            {
                DebugMessage("count>500");
                break;
            }

            if (IsEmpty(goingX - stepInPixels, goingY, colorMas, n) == true)
            {
                int probX = goingX - stepInPixels;
                int probY = goingY + stepInPixels;

                if (IsEmpty(probX, probY, colorMas, n) == false)
                {
                    goingX = probX;
                    goingY = probY;
                    hasMoved = true;
                }
                else if (IsEmpty(goingX, probY, colorMas, n) == false)
                {
                    goingY = probY;
                    hasMoved = true;
                }
            }
            if (!hasMoved && IsEmpty(goingX, goingY + stepInPixels, colorMas, n))
            {
                int probX = goingX + stepInPixels;
                int probY = goingY + stepInPixels;

                if (IsEmpty(probX, probY, colorMas, n) == false)
                {
                    goingX = probX;
                    goingY = probY;
                    hasMoved = true;
                }
                else if (IsEmpty(probX, goingY, colorMas, n) == false)
                {
                    goingX = probX;
                    hasMoved = true;
                }
            }
            if (!hasMoved && IsEmpty(goingX + stepInPixels, goingY, colorMas, n))
            {
                int probX = goingX + stepInPixels;
                int probY = goingY - stepInPixels;

                if (IsEmpty(probX, probY, colorMas, n) == false)
                {
                    goingX = probX;
                    goingY = probY;
                    hasMoved = true;
                }
                else if (IsEmpty(goingX, probY, colorMas, n) == false)
                {
                    goingY = probY;
                    hasMoved = true;
                }
            }
            if (!hasMoved && IsEmpty(goingX, goingY - stepInPixels, colorMas, n))
            {
                int probX = goingX - stepInPixels;
                int probY = goingY - stepInPixels;

                if (IsEmpty(probX, probY, colorMas, n) == false)
                {
                    goingX = probX;
                    goingY = probY;
                    hasMoved = true;
                }
                else if (IsEmpty(probX, goingY, colorMas, n) == false)
                {
                    goingX = probX;
                    hasMoved = true;
                }
            }

            // A step that finds no move leaves the position unchanged, which is already in the
            // list, so the walk ends here.
            if (list.Contains(new Vector2(goingX, goingY)))
            {
                break;
            }
            list.Add(new Vector2(goingX, goingY));
            wasWeHeare[goingX][goingY] = true;
            if (startPX == goingX && startPY == goingY)
            {
                isBackAtStart = true;
            }
            hasMoved = false;
        }

        foreach (var item in list)
        {
            DebugMessage(item);
        }

        list = DeletePointInOneLine(list, new Vector2(1, 0));
        list = DeletePointInOneLine(list, new Vector2(0, 1));
        list = RemoveClosePoints(list);

        return list.ToArray();
    }

    public void RefreshPoligonCollider()
    {
        // Fresh grids for each bake, so nothing marked in an earlier bake is skipped now.
        for (int i = 0; i < 64; i++)
        {
            wasWeHeare[i] = new bool[64];
            wasWeHeareLocal[i] = new bool[64];
        }

        SpriteRenderer spriteRender = this.gameObject.GetComponent<SpriteRenderer>();
        var colorFloat = spriteRender.sprite.texture.GetPixels();
        List<Vector2[]> paths = new List<Vector2[]>();

        // The texel grid is taken as 64 by 64 here and in every loop over the visited flags.
        var texture = ArrayMath.TwoDimensionalArrayFromOneDimensional(colorFloat, 64, 64);

        Vector2[] interimValue;
        DebugMessage("----------------------------------------Left Corner----------------------------------");
        for (int i = 0; i < 64; i += stepInPixels)
        {
            for (int j = 0; j < 64; j += stepInPixels)
            {
                // A trace starts only at an opaque texel that no earlier trace or bounding box has
                // marked.
                if ((texture[i][j].a >= alfaValue) && (!wasWeHeare[i][j]))
                {
                    DebugMessage("new traverse -Left Corner- posX = " + j + " posY = " + i);
                    interimValue = GetBorderPathBug(i, j, texture);
                    if (interimValue != null)
                    {
                        paths.Add(interimValue);
                    }
                }
            }
            
            // The cap is checked after each full row, so a row can push the total somewhat past
            // 100 paths before the scan stops.
            if (paths.Count() > 100)
            {
                break;
            }
        }

        int xPos = 0;
        int yPos = 0;
        List<Vector2> optimizedPaths = new List<Vector2>();

        for (int i = 0; i < paths.Count(); i++)
        {
            for (int j = 0; j < paths[i].Count(); j++)
            {


                // Pixels at 32 or above move out by one so both halves of the texture span
                // symmetrically about the centre.
                if (paths[i][j].x >= 32)
                {
                    xPos = (int)paths[i][j].x + 1;
                }
                else
                {
                    xPos = (int)paths[i][j].x;
                }
                if (paths[i][j].y >= 32)
                {
                    yPos = (int)paths[i][j].y + 1;
                }
                else
                {
                    yPos = (int)paths[i][j].y;
                }

                // 0.01 units per texel, centred on the middle. Index 0 gives -0.32 and 31 gives
                // -0.01; 32 becomes 33 and gives 0.01, and 63 becomes 64 and gives 0.32. The first
                // index feeds y and the second feeds x.
                float yFloat = -0.32f + xPos / 100.0f;
                float xFloat = -0.32f + yPos / 100.0f;

                optimizedPaths.Add(
                    new Vector2(xFloat, yFloat));
            }
            paths[i] = optimizedPaths.ToArray();
            optimizedPaths.Clear();
        }
        DebugMessage("Total Count of path " + paths.Count());
        // Paths with fewer than 3 points cannot enclose an area and are dropped.
        paths = paths.Where(x => x.Length >= 3).ToList();

        switch (typeOfUseCollider)
        {
            case ColliderType.EdgeCollider:
                // The first path goes to the existing edge collider and each later one adds
                // another; those of an earlier bake go, and with no path none stays.
                var oldEdges = this.GetComponents<EdgeCollider2D>();
                for (int i = paths.Count() > 0 ? 1 : 0; i < oldEdges.Length; i++)
                {
                    DestroyImmediate(oldEdges[i]);
                }
                if (paths.Count() > 0)
                    this.GetComponent<EdgeCollider2D>().points = paths[0];
                for (int i = 1; i < paths.Count(); i++)
                {
                    this.gameObject.AddComponent<EdgeCollider2D>().points = paths[i];
                }
                break;
            case ColliderType.PolygonCollider:
                try
                {
                    // pathCount is set first so that SetPath indices 0 to Count-1 exist. Any
                    // exception is logged rather than stopping the bake.
                    this.GetComponent<PolygonCollider2D>().pathCount = paths.Count();
                    for (int i = 0; i < paths.Count(); i++)
                    {
                        DebugMessage("Add = " + i + " path count vertice =  " + paths[i].Count());
                        this.GetComponent<PolygonCollider2D>().SetPath(i, paths[i]);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Cant add path to polygon collider " + ex.Message);
                }
                break;

            default: break;
        }
    }

    /// <summary>
    /// Removes every collider of the other type, ignoring any failure while doing so. It then makes
    /// sure one collider of the chosen type exists; any type other than EdgeCollider gets a
    /// PolygonCollider2D.
    /// </summary>
    private void ChecSelectedCollider()
    {
        try
        {
            switch (typeOfUseCollider)
            {
                case ColliderType.PolygonCollider:
                    var edgecolliders = this.GetComponents<EdgeCollider2D>();
                    foreach (var item in edgecolliders)
                    {
                        DestroyImmediate(item);
                    }
                    break;
                case ColliderType.EdgeCollider:
                    var polygoncolliders = this.GetComponents<PolygonCollider2D>();
                    foreach (var item in polygoncolliders)
                    {
                        DestroyImmediate(item);
                    }
                    break;
                default:
                    break;
            }
        }
        catch { }

        switch (typeOfUseCollider)
        {
            case ColliderType.EdgeCollider:
                if (this.GetComponent<EdgeCollider2D>() == null)
                {
                    this.gameObject.AddComponent<EdgeCollider2D>();
                }
                break;
            default:
                if (this.GetComponent<PolygonCollider2D>() == null)
                {
                    this.gameObject.AddComponent<PolygonCollider2D>();
                }
                break;
        }
    }

    void DebugMessage(object msg)
    {
        if (showDebugInfo)
        {
            Debug.Log(msg.ToString());
        }
    }

    /// <summary>
    /// Keeps the first and last points. A middle point stays if it is at least threshold from the
    /// last kept point, or if its successor is at least threshold away. For example, in
    /// (0,0),(1,0),(2,0),(10,0), (1,0) is 1 from both neighbours and goes. (2,0) is 8 from (10,0)
    /// and stays, giving (0,0),(2,0),(10,0).
    /// </summary>
    List<Vector2> RemoveClosePoints(List<Vector2> array)
    {
        List<Vector2> newArray = new List<Vector2>();
        newArray.Add(array[0]);

        Vector2 pr, cur, next;
        pr = array[0];
        for (int i = 1; i < array.Count - 1; i++)
        {
            cur = array[i];
            next = array[i + 1];
            if ((cur - pr).magnitude >= threshold || (next - cur).magnitude >= threshold)
            {
                newArray.Add(cur);
                pr = cur;
            }
        }
        newArray.Add(array[array.Count - 1]);
        return newArray;
    }

    List<Vector2> DeletePointInOneLine(List<Vector2> array, Vector2 axis)
    {
        // Lists of three points or fewer come back unchanged.
        if (array.Count <= 3)
            return array;

        List<Vector2> newArray = new List<Vector2>();
        // Keeps the point before each change in the given coordinate and the last point, dropping
        // the middles of straight runs along that axis.
        int i = 2;
        // Worked example of an x pass then a y pass. (0,0),(0,1),(0,2),(1,2),(2,2) becomes
        // (0,0),(0,2),(1,2),(2,2), which then becomes (0,0),(0,2),(2,2). i is not reset between
        // the two loops, so a call processes only the first axis whose value is 1.
        newArray.Add(array[0]);

        if (axis.x == 1)
        {
            while (true)
            {
                if (i == array.Count)
                {
                    break;
                }

                if (newArray[newArray.Count - 1].x != array[i].x)
                {
                    newArray.Add(array[i - 1]);
                }
                i++;
            }
        }

        if (axis.y == 1)
        {
            while (true)
            {
                if (i == array.Count)
                {
                    break;
                }

                if (newArray[newArray.Count - 1].y != array[i].y)
                {
                    newArray.Add(array[i - 1]);
                }
                i++;
            }
        }

        newArray.Add(array[array.Count - 1]);
        return newArray;
    }
}

/// <summary>
/// Chooses whether a bake writes all paths into one PolygonCollider2D or gives each path its own
/// EdgeCollider2D.
/// </summary>
public enum ColliderType
{
    PolygonCollider,
    EdgeCollider
}
