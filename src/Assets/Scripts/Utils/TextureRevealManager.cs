/*
 * Plain record of a texture's name, width, height, format and size.
 */
using UnityEngine;

public class TextureData
    {
        public string name;
        public int width;
        public int height;
        public string format;
        public int size;
    }
