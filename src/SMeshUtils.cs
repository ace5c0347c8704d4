using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    //工具类。
    public class SMeshUtils
    {
        public static void CreateCube(Mesh mesh, Vector3 size)
        {
        }

        public static void SetSpriteUVToRect(Sprite spr, List<Vector2> uvs, int FaceID = 0, int RotateType = 0)
        {
            SetSpriteUVToRect(GetSpriteUVRect(spr, spr.texture.width, spr.texture.height), uvs, FaceID, RotateType);
        }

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
            uvs[RotateType % 4 + (FaceID * 4)] = new Vector2(floatRect.x + floatRect.width, floatRect.y);
            uvs[(RotateType + 1) % 4 + (FaceID * 4)] = new Vector2(floatRect.x, floatRect.y);
            uvs[(RotateType + 2) % 4 + (FaceID * 4)] = new Vector2(floatRect.x, floatRect.y + floatRect.height);
            uvs[(RotateType + 3) % 4 + (FaceID * 4)] = new Vector2(floatRect.x + floatRect.width, floatRect.y + floatRect.height);
        }

        public static void SetSpriteToCube(Mesh targetMesh, params Sprite[] sprs)
        {
            List<Vector2> uvs = new List<Vector2>();
            targetMesh.GetUVs(0, uvs);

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
