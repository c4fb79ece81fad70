/*
 * Lazily builds one shared SkinIndex on first use and serves skin names and styles from it. When
 * loading fails, it falls back to a single "(Empty)" name or a new SkinStyle. Two static fields
 * remember the index and whether loading was tried, so the work and any error box happen once,
 * until ReloadSkin clears them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalmetro.Common.RenderPanels.Skinning {
    public static class SkinFactory {
        static SkinIndex SkinLoaded = null;
        static bool AttemptedSkinLoad = false;

        static bool LoadSkin() {
            if (AttemptedSkinLoad)
                return (SkinLoaded != null);

            AttemptedSkinLoad = true;

            try {
                SkinLoaded = new SkinIndex();
            } catch (System.Exception exc) {
                // Shows the inner exception's message on a second line when there is one.
                if (exc.InnerException != null)
                    MessageBox.Show("Skin loading failed: " + exc.Message + "\n" + exc.InnerException.Message);
                else
                    MessageBox.Show("Skin loading failed: " + exc.Message);

            }
            // Retries construction once after a caught failure; if that fails too, this returns
            // false, and later calls return false without retrying.
            if (SkinLoaded == null)
                try {
                    SkinLoaded = new SkinIndex();
                } catch {
                }
            return (SkinLoaded != null);
        }

        /// <summary>
        /// Gets a list of the names of the possible skins
        /// </summary>
        static public List<string> AllNames {
            get {
                if (!LoadSkin())
                    return new List<string>(new string[] { "(Empty)" });
                return SkinLoaded.AllNames;
            }
        }

        static public SkinStyle GetSkin(string name) {
            if (!LoadSkin())
                return new SkinStyle();

            // A null name gets a new SkinStyle instead of reaching the indexer.
            if (name == null)
                return new SkinStyle();

            return SkinLoaded[name];
        }

        /// <summary>
        /// Nothing loads here; the next AllNames or GetSkin call rebuilds the index.
        /// </summary>
        static public void ReloadSkin() {
            SkinLoaded = null;
            AttemptedSkinLoad = false;
        }
    }
}
