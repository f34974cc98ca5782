/*
 * Positions and colors one pipe segment in a cube cell. Initialize releases any earlier filler
 * joint, stores type and color, and for everything but Block assigns a material and turns the
 * mesh. RotatePipe picks one direction, and ApplyRotation applies the per-type Euler offset from
 * GetDirectionRotation. On request it also takes a filler joint from a shared pool, places it at
 * half of toDir's vector under our parent, and colors it to match. Cleanup returns that joint, and
 * _fillerPipe is the only state linking the two.
 */
using UnityEngine;

using GarleVia.Libraries;
using GarleVia.Libraries.Flow3D;

public class CubePipeMesh : MonoBehaviour
{
    /// <summary>
    /// Only ConnectedDot, LineEnd, Line, BridgeLine and Corner have entries in
    /// GetDirectionRotation; other kinds get a zero rotation.
    /// </summary>
    public enum Type
    {
        Unknown,
        Empty,
        Dot,
        ConnectedDot,
        Line,
        LineEnd,
        Corner,
        BridgeLine,
        Block
    }

    /// <summary>
    /// Null whenever no joint is held, so each instance holds at most one pooled joint at a time.
    /// </summary>
    private Transform               _fillerPipe                 = null;                     // local filler pipe/joint to fill gap from node to center of cube face

    private MeshRenderer            _meshRenderer               = null;                     // cached to avoid call to get GetComponent<T>

    public Type                     type                        { get; private set; }       // the (pipe) type defined by the neighouring open pipe faces (see Type enum)
    public Color                    color                       { get; private set; }       // color of our pipe


    /// <summary>
    /// Initialize reads _meshRenderer, so this must have run before the first Initialize call.
    /// </summary>
    private void Awake ()
    {
        _meshRenderer           = GetComponent<MeshRenderer>();
    }

    public void Initialize (Type type, Color color, Direction fromDir, Direction toDir, bool useFillerPipe)
    {
        // Done first so a reused piece never keeps its earlier joint out of the pool.
        Cleanup();

        this.type               = type;
        this.color              = color;

        if (type != Type.Block)
        {
            _meshRenderer.sharedMaterial    = GameCubeConfig.instance.GetOrCreatePipeMaterial(color);
            // Rotation is added to the transform's current rotation rather than replacing it, so
            // the result depends on how the transform is turned at this point.
            RotatePipe(fromDir, toDir);
        }

        if (useFillerPipe)
        {
            _fillerPipe                     = GameCubeConfig.instance.poolFillerCorner.nextPooledObject.transform;
            _fillerPipe.parent              = transform.parent;                             // set to same parent as us
            _fillerPipe.localScale          = Vector3.one;
            // The joint shares our parent, so this position is measured from the parent's origin,
            // not from this piece.
            _fillerPipe.localPosition       = toDir.AsVector3() / 2;                        // set to middle of face to connect pipe end to
            _fillerPipe.localRotation       = GetFillerPipeRotation(toDir);
            _fillerPipe.GetComponent<MeshRenderer>().sharedMaterial = GameCubeConfig.instance.GetOrCreatePipeMaterial(color);
            _fillerPipe.gameObject.SetActive(true);
        }
    }

    // reference: https://unity3d.com/learn/tutorials/topics/graphics/simple-pipe-kit
    private void RotatePipe(Direction fromDir, Direction toDir)
    {
        // A Dot turns only when exactly one of the two directions is set; both or neither leave it
        // unrotated.
        if (type == Type.Dot)
        {
            if (fromDir == Direction.None && toDir != Direction.None)
            {
                ApplyRotation(toDir);
            }
            else if (fromDir != Direction.None && toDir == Direction.None)
            {
                ApplyRotation(fromDir);
            }
        }
        else if (type != Type.Block)
        {
            // With a single open end, the piece is aimed along fromDir.
            if (toDir == Direction.None)
            {
                toDir                   = fromDir;
            }
            else if (fromDir.IsOpposite(toDir) == false)
            {
                // These four turns reuse fromDir's orientation. For example, fromDir Right with
                // toDir Bottom becomes Right, which gives a Corner no rotation. Other bends and
                // opposite pairs keep toDir.
                if      (fromDir == Direction.Right && toDir == Direction.Bottom)   toDir = Direction.Right;
                else if (fromDir == Direction.Top && toDir == Direction.Right)      toDir = Direction.Top;
                else if (fromDir == Direction.Left && toDir == Direction.Top)       toDir = Direction.Left;
                else if (fromDir == Direction.Bottom && toDir == Direction.Left)    toDir = Direction.Bottom;
            }
            ApplyRotation(toDir);
        }
    }

    private void ApplyRotation (Direction direction)
    {
        transform.Rotate(GetDirectionRotation(direction));
    }

    /// <summary>
    /// Unlike the pipe, the joint's rotation is set absolutely. None or any unlisted direction logs
    /// an exception and falls back to identity.
    /// </summary>
    private static Quaternion GetFillerPipeRotation(Direction directionTo)
    {
        switch (directionTo)
        {
            case Direction.Left:    return Quaternion.Euler(0, 180, 90);
            case Direction.Top:     return Quaternion.Euler(0, 180, 180);
            case Direction.Right:   return Quaternion.Euler(0, 90, 90);
            case Direction.Bottom:  return Quaternion.Euler(0, 180, 0);
            default:                Debug.LogException(new System.Exception("Unexpected filler pipe rotation: " + directionTo));
                                    return Quaternion.identity;
        }
    }

    /// <summary>
    /// Quarter turns about Y for ConnectedDot and LineEnd, about Z for Line and BridgeLine, and
    /// about X for Corner. Right and unlisted types return zero; for example, a Corner facing Top
    /// gets 270 degrees about X.
    /// </summary>
    private Vector3 GetDirectionRotation(Direction direction)
    {
        switch (type)
        {
            case Type.ConnectedDot:
            case Type.LineEnd:      // essentially this and the following actually spin the local transform itself
                if (direction == Direction.Top  )   return new Vector3(0, 90, 0);
                if (direction == Direction.Left )   return new Vector3(0, 180, 0);
                if (direction == Direction.Bottom)  return new Vector3(0, 270, 0);
                break;
            case Type.Line:
            case Type.BridgeLine:
                if (direction == Direction.Top  )   return new Vector3(0, 0, 90);
                if (direction == Direction.Left )   return new Vector3(0, 0, 180);
                if (direction == Direction.Bottom)  return new Vector3(0, 0, 270);
                break;
            case Type.Corner:
                if (direction == Direction.Top  )   return new Vector3(270, 0, 0);
                if (direction == Direction.Left )   return new Vector3(180, 0, 0);
                if (direction == Direction.Bottom)  return new Vector3(90, 0, 0);
                break;
        }
        return new Vector3(0, 0, 0);
    }

    public void Cleanup()
    {
        // Clearing the field makes repeated calls harmless; a second call finds nothing to return.
        if (_fillerPipe != null)
        {
            GameCubeConfig.instance.poolFillerCorner.DisableObject(_fillerPipe.gameObject, true);
            _fillerPipe     = null;
        }
    }

}
