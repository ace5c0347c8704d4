/*
 * Builds a 24-vertex cube mesh and maps sprite regions onto its faces through UV channel 0. Sprite
 * pixel rectangles become 0-to-1 texture rectangles, and their four corners are written into the
 * four UV slots of a face, starting at a rotation offset. The cube and plane helpers read the
 * mesh's UVs, change them and write them back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    //工具类。
    public class SMeshUtils
    {
        /// <summary>
        /// Six faces (front, back, left, right, top, bottom) of four corners each, in the order
        /// SetSpriteUVToRect indexes them (face * 4 + corner): bottom-right, bottom-left, top-left,
        /// top-right as seen from outside the face.
        /// </summary>
        public static void CreateCube(Mesh mesh, Vector3 size)
        {
            Vector3[] normals = { new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0) };
            Vector3[] rights = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(1, 0, 0) };
            Vector3[] ups = { new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1) };
            float[] cornerX = { 0.5f, -0.5f, -0.5f, 0.5f };
            float[] cornerY = { -0.5f, -0.5f, 0.5f, 0.5f };

            var vertices = new Vector3[24];
            var triangles = new int[36];
            var uvs = new List<Vector2>(24);
            for (int face = 0; face < 6; face++)
            {
                for (int corner = 0; corner < 4; corner++)
                {
                    // Each corner is the face centre plus half-unit steps along the face's right
                    // and up axes, scaled per axis by size. Example: face 0, corner 0 is
                    // (0.5,-0.5,-0.5), and with size (2,1,1) it becomes (1,-0.5,-0.5).
                    var point = normals[face] * 0.5f + rights[face] * cornerX[corner] + ups[face] * cornerY[corner];
                    vertices[face * 4 + corner] = Vector3.Scale(point, size);
                    // Each face starts with the whole texture, so the corners get (1,0), (0,0),
                    // (0,1) and (1,1).
                    uvs.Add(new Vector2(cornerX[corner] + 0.5f, cornerY[corner] + 0.5f));
                }
                int[] faceTriangles = { 0, 1, 2, 0, 2, 3 };
                for (int i = 0; i < 6; i++)
                {
                    triangles[face * 6 + i] = face * 4 + faceTriangles[i];
                }
            }

            // Clearing first drops the old triangles before the new vertex array is set.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.SetUVs(0, uvs);
        }

        public static void SetSpriteUVToRect(Sprite spr, List<Vector2> uvs, int FaceID = 0, int RotateType = 0)
        {
            SetSpriteUVToRect(GetSpriteUVRect(spr, spr.texture.width, spr.texture.height), uvs, FaceID, RotateType);
        }

        /// <summary>
        /// Converts pixels to texture fractions: rect (64,0,32,32) on a 256 by 128 texture gives
        /// (0.25, 0, 0.125, 0.25).
        /// </summary>
        public static Rect GetSpriteUVRect(Sprite spr, float xSize, float ySize)
        {
            Rect UVrect = new Rect();
            UVrect.x = spr.rect.x / xSize;
            UVrect.y = spr.rect.y / ySize;
            UVrect.width = spr.rect.width / xSize;
            UVrect.height = spr.rect.height / ySize;
            return UVrect;
        }

        public static void SetSpriteUVToRect(Rect floatRect, List<Vector2> uvs, int FaceID = 0, int RotateType = 0)
        {
            // Corners go in the order bottom-right, bottom-left, top-left, top-right, written from
            // slot RotateType onward and wrapping within the face. RotateType 1 moves each corner
            // one slot on, turning the image a quarter turn. The list needs at least FaceID*4+4
            // entries.
            uvs[RotateType % 4 + (FaceID * 4)] = new Vector2(floatRect.x + floatRect.width, floatRect.y);
            uvs[(RotateType + 1) % 4 + (FaceID * 4)] = new Vector2(floatRect.x, floatRect.y);
            uvs[(RotateType + 2) % 4 + (FaceID * 4)] = new Vector2(floatRect.x, floatRect.y + floatRect.height);
            uvs[(RotateType + 3) % 4 + (FaceID * 4)] = new Vector2(floatRect.x + floatRect.width, floatRect.y + floatRect.height);
        }

        public static void SetSpriteToCube(Mesh targetMesh, params Sprite[] sprs)
        {
            List<Vector2> uvs = new List<Vector2>();
            targetMesh.GetUVs(0, uvs);

            // Needs six sprites and a mesh with 24 UVs, such as one from CreateCube. Faces 1 and 5
            // get rotations 1 and 2.
            SetSpriteUVToRect(sprs[0], uvs, 0, 0);
            SetSpriteUVToRect(sprs[1], uvs, 1, 1);
            SetSpriteUVToRect(sprs[2], uvs, 2, 0);
            SetSpriteUVToRect(sprs[3], uvs, 3, 0);
            SetSpriteUVToRect(sprs[4], uvs, 4, 0);
            SetSpriteUVToRect(sprs[5], uvs, 5, 2);

            targetMesh.SetUVs(0, uvs);
        }

        public static void SetSpriteToPlane(Mesh targetMesh, Sprite spr, int rotateType = 1)
        {
            List<Vector2> uvs = new List<Vector2>();
            targetMesh.GetUVs(0, uvs);

            SetSpriteUVToRect(spr, uvs, 0, rotateType);

            targetMesh.SetUVs(0, uvs);
        }

    }
}
