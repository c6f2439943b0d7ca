/*
 * Plain holder tying a PartHandler to a ring position, a height and front, back and top meshes,
 * set once by the constructor.
 */
using UnityEngine;
public class TerrainLinePart{
    public Mesh front;
    public Mesh back;
    public Mesh top;
    public int position;
    public int height;
    public PartHandler source;
    public TerrainLinePart(PartHandler source,int position,int height,Mesh front,Mesh back,Mesh top)
    {
        this.front = front;
        this.back = back;
        this.top = top;
        this.source = source;
        this.position = position;
        this.height = height;
    }
}
