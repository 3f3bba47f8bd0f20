/*
 * Loads the images of a terrainmap folder once into a static list and hands out their pixel arrays
 * and sizes by list position or by file name. initialize must run first; until then, or when no
 * folder is found, the list is empty and the getters return null.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Mellero.Engine.common
{
    public class CommonTerrainMaterial
    {
        public class Item
        {
            public string name;
            public uint[] image;
            public int width;
            public int height;
        }

        public static void initialize(bool isEditor)
        {
            // The flag is set before loading, so a call that finds no folder still counts as done
            // and later calls do not retry.
            if (initialized) return;

            initialized = true;

            // The folder is first looked for under sysresource next to the executable, with an
            // extra lib level for the editor, then as terrainmap relative to the working
            // directory.
            string path = Application.ExecutablePath;
            path = Path.GetDirectoryName(path);
            if (isEditor)
            {
                path += Path.DirectorySeparatorChar + @"lib";
            }
            path += Path.DirectorySeparatorChar + @"sysresource" + Path.DirectorySeparatorChar + @"terrainmap";
            if (!Directory.Exists(path))
            {
                path = @"terrainmap";
            }
            if (!Directory.Exists(path))
                return;

            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                uint[] image;
                int width, height;
                // Files the texture reader yields no pixels for are skipped, so list positions
                // follow only the loaded images, in the order Directory.GetFiles returned them.
                SharpKmyGfx.Texture.getColor(file, out image, out width, out height);
                if (image != null)
                {
                    Item item = new Item();
                    item.name = Path.GetFileNameWithoutExtension(file);
                    item.image = image;
                    item.width = width;
                    item.height = height;

                    s_items.Add(item);
                }
            }
        }

        public static string getName(int idx)
        {
            // An idx at or past the count yields null.
            if (idx < s_items.Count)
            {
                return s_items[idx].name;
            }
            return null;
        }

        public static uint[] getImage(int idx, out int width, out int height)
        {
            if (idx < s_items.Count)
            {
                width = s_items[idx].width;
                height = s_items[idx].height;
                return s_items[idx].image;
            }
            width = height = 0;
            return null;
        }

        /// <summary>
        /// Tries name first, then defaultname; with neither present it returns null but reports a
        /// 48 by 96 size.
        /// </summary>
        public static uint[] getImage(string name, string defaultname, out int width, out int height)
        {
            foreach (Item item in s_items)
            {
                if (item.name == name)
                {
                    width = item.width;
                    height = item.height;
                    return item.image;
                }
            }
            foreach (Item item in s_items)
            {
                if (item.name == defaultname)
                {
                    width = item.width;
                    height = item.height;
                    return item.image;
                }
            }

            width = 48;
            height = 96;

            return null;
        }

        static List<Item> s_items = new List<Item>();

        static bool initialized = false;
    }
}
