using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Jalmetro.Common.RenderPanels.Skinning
{
    public class SkinIndex
    {
        private Dictionary<string, SkinStyle> _Styles = new Dictionary<string, SkinStyle>();
        private List<string> _AllNames = new List<string>();

        public SkinIndex()
        {
            DirectoryInfo di = new DirectoryInfo(Skinning.SkinFolder);
            // Only the top level of the skin folder is scanned. A missing folder throws in
            // GetFiles.
            foreach (FileInfo fi in di.GetFiles())
            {
                string s = fi.Name.ToLower();
                if (s.EndsWith(".png") == false)
                    continue;

                // The name comes from the original casing so that AllNames keeps it, while the
                // lookup keys are lowercased.
                string name = fi.Name.Substring(0, fi.Name.Length - 4);	// skip the .png

                // trim off the _M and _P
                if (s.EndsWith("_d.png") || s.EndsWith("_m.png") || s.EndsWith("_p.png") || s.EndsWith("_g.png") || s.EndsWith("_s.png"))
                    name = fi.Name.Substring(0, fi.Name.Length - 6);

                // sg = gloss
                // sp = press
                // sm = mouseover
                if (s.EndsWith("_sm.png") || s.EndsWith("_sp.png") || s.EndsWith("_sg.png"))
                    name = fi.Name.Substring(0, fi.Name.Length - 7);

                // see if the first part of the file name matches something we already have.
                if (_Styles.ContainsKey(name.ToLower()) == true)
                    continue;

                SkinStyle FoundStyle = new SkinStyle(name);
                _Styles.Add(name.ToLower(), FoundStyle);
                _AllNames.Add(name);
            }
        }

        /// <summary>
        /// Return the skin for the specified name
        /// </summary>
        public SkinStyle this[string name]
        {
            get
            {
                // An unknown or null name gives a fresh default SkinStyle instead of throwing.
                // That instance is not stored in the index.
                if (name == null || _Styles.ContainsKey(name.ToLower()) == false)
                    return new SkinStyle();

                return _Styles[name.ToLower()];
            }
        }

        /// <summary>
        /// Return a list of all the skin names we know about
        /// </summary>
        public List<string> AllNames
        {
            get
            {
                // Returns the internal list itself, so any change a caller makes alters the
                // index's names.
                return _AllNames;
            }
        }
    }
}
