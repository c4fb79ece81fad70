using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels.Skinning.Utils;

namespace Jalmetro.Common.RenderPanels.Skinning
{
	/// <summary>
	/// One skin: the image of each state, loaded from '[name].png' and the state images beside it
	/// ('[name]_m.png' mouseover, '_p' pressed, '_d' disabled, '_s' selected, '_sm', '_sp').
	/// </summary>
	public class SkinStyle
	{
		/// <summary>
		/// The selected states sit exactly 4 above their base states. Normal, MouseOver and
		/// MouseDown are other names for the first three.
		/// </summary>
		public enum StateID
		{
			Default = 0,
			DefaultMouseover = 1,
			DefaultPressed = 2,
			DefaultDisabled = 3,
			DefaultSelected = 4,
			DefaultSelectedMouseover = 5,
			DefaultSelectedPressed = 6,
			DefaultSelectedDisabled = 7,
			Normal = Default,
			MouseOver = DefaultMouseover,
			MouseDown = DefaultPressed
		}

		static readonly Dictionary<string, StateID> Suffixes = new Dictionary<string, StateID>()
		{
			{ "", StateID.Default }, { "_m", StateID.DefaultMouseover }, { "_p", StateID.DefaultPressed },
			{ "_d", StateID.DefaultDisabled }, { "_s", StateID.DefaultSelected },
			{ "_sm", StateID.DefaultSelectedMouseover }, { "_sp", StateID.DefaultSelectedPressed }
		};

		/// <summary>
		/// For each state, the states tried in order when it has no image of its own.
		/// </summary>
		static readonly StateID[][] Fallbacks = new StateID[][]
		{
			new[] { StateID.Default },
			new[] { StateID.DefaultMouseover, StateID.Default },
			new[] { StateID.DefaultPressed, StateID.DefaultMouseover, StateID.Default },
			new[] { StateID.DefaultDisabled, StateID.Default },
			new[] { StateID.DefaultSelected, StateID.Default },
			new[] { StateID.DefaultSelectedMouseover, StateID.DefaultSelected, StateID.DefaultMouseover, StateID.Default },
			new[] { StateID.DefaultSelectedPressed, StateID.DefaultSelectedMouseover, StateID.DefaultSelected, StateID.DefaultPressed, StateID.Default },
			new[] { StateID.DefaultSelectedDisabled, StateID.DefaultSelected, StateID.DefaultDisabled, StateID.Default }
		};

		Dictionary<StateID, SkinBitmap> Bitmaps = new Dictionary<StateID, SkinBitmap>();
		string Name = "";

		/// <summary>
		/// The empty skin: no images, so nothing is drawn.
		/// </summary>
		public SkinStyle()
		{
			Primary = new SkinBitmap(StateID.Default, null, new Padding(0), new Padding(0));
		}

		public SkinStyle(string name)
			: this()
		{
			Name = name;
			Padding margin = ObjectSerializer.Deserialize(MarginXMLPath, new Padding(0));
			Padding outterMargin = ObjectSerializer.Deserialize(MarginOutterXMLPath, new Padding(0));
			foreach (KeyValuePair<string, StateID> suffix in Suffixes)
			{
				string path = Path.Combine(Skinning.SkinFolder, name + suffix.Key + ".png");
				if (!File.Exists(path))
					continue;
				Bitmap image;
				// Copied so the file is not kept locked while the skin is in use.
				using (Image loaded = Image.FromFile(path))
					image = new Bitmap(loaded);
				Bitmaps[suffix.Value] = new SkinBitmap(suffix.Value, image, margin, outterMargin);
			}
			if (Bitmaps.ContainsKey(StateID.Default))
				Primary = Bitmaps[StateID.Default];
		}

		/// <summary>
		/// The default state's image; an empty image when the skin has none.
		/// </summary>
		public SkinBitmap Primary { get; private set; }

		public SkinBitmap this[StateID state]
		{
			get
			{
				foreach (StateID candidate in Fallbacks[(int)state])
					if (Bitmaps.ContainsKey(candidate))
						return Bitmaps[candidate];
				return Primary;
			}
		}

		/// <summary>
		/// File beside the skin image holding the inner margins.
		/// </summary>
		public string MarginXMLPath
		{
			get { return Path.Combine(Skinning.SkinFolder, Name + ".margin.xml"); }
		}

		/// <summary>
		/// File beside the skin image holding the outer margins.
		/// </summary>
		public string MarginOutterXMLPath
		{
			get { return Path.Combine(Skinning.SkinFolder, Name + ".outtermargin.xml"); }
		}
	}
}
