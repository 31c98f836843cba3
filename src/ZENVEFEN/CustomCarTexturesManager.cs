/*
 * Loads, saves and resets the custom car textures held in
 * Settings.gameController.customCarTexture, each slot tied through TextureIO to a file named "CC"
 * plus the slot index plus ".png". LoadTextures copies saved images into the existing textures,
 * SaveTexture writes one slot's file, and DeleteTextures removes the files and repaints every slot
 * in a fixed default color.
 */
using UnityEngine;

namespace ZENVEFEN {
    public class CustomCarTexturesManager {
        private const string CUSTOM_CAR_TEXTURE_PREFIX = "CC";
        private const string CUSTOM_CAR_TEXTURE_SUFFIX = ".png";

        #region Texture Methods

        /// <summary>
        /// One default color per slot, looked up by slot index, so DeleteTextures needs an entry
        /// here for each slot in customCarTexture.
        /// </summary>
        private static readonly Color32[] CUSTOM_CAR_DEFAULT_COLORS = new Color32[] { new Color(0.711f, 0.168f, 0.082f, 1), new Color(0.898f, 0.754f, 0.297f, 1), new Color(0.449f, 0.621f, 0.242f, 1), new Color(0f, 0.609f, 0.589f, 1) };

        public static void LoadTextures() {
            string textureName = null;

            for (int i = 0; i < Settings.gameController.customCarTexture.Length; i++) {
                textureName = CUSTOM_CAR_TEXTURE_PREFIX + i + CUSTOM_CAR_TEXTURE_SUFFIX;

                if (TextureIO.TextureExists(textureName)) {
                    // Pixels are copied into the existing slot texture rather than replacing it,
                    // so the loaded 512 by 512 image has to match that texture's size for
                    // SetPixels32 to accept it.
                    Settings.gameController.customCarTexture[i].SetPixels32(TextureIO
                        .LoadTexture(textureName, 512, 512).GetPixels32());
                    Settings.gameController.customCarTexture[i].Apply();
                }
            }
        }

        public static void SaveTexture(Texture2D texture, int CustomCarNr) {
            // Slot 2, for example, is written as "CC2.png", the same name LoadTextures and
            // DeleteTextures look for.
            TextureIO.SaveTexture(texture, CUSTOM_CAR_TEXTURE_PREFIX + CustomCarNr + CUSTOM_CAR_TEXTURE_SUFFIX);
        }

        public static void DeleteTextures() {
            string textureName = null;

            for (int i = 0; i < Settings.gameController.customCarTexture.Length; i++) {
                textureName = CUSTOM_CAR_TEXTURE_PREFIX + i + CUSTOM_CAR_TEXTURE_SUFFIX;

                if (TextureIO.TextureExists(textureName)) {
                    TextureIO.DeleteTexture(textureName);
                }

                // Every pixel is overwritten with the slot's default, so after its file is removed
                // the slot shows a plain color.
                Color32 defaultColor = CUSTOM_CAR_DEFAULT_COLORS[i];
                Color32[] colors = Settings.gameController.customCarTexture[i].GetPixels32();

                for (int y = 0; y < colors.Length; y++) {
                    colors[y] = defaultColor;
                }

                Settings.gameController.customCarTexture[i].SetPixels32(colors);
                Settings.gameController.customCarTexture[i].Apply();
            }
        }

        #endregion

    }
}
