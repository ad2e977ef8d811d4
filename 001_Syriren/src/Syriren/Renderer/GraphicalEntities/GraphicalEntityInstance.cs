/*
 * Describes one placed item in a scene: which graphical entity or sub-scene it shows, its
 * transform, parallax, blending, addressing and visibility, plus optional child instances.
 * Designer values such as Location, Rotation and Colour are serialised. The Runtime fields are
 * working copies that ResyncRuntimeValues refreshes from them, recursively through children. The
 * static Copy(source) clones the whole tree, while Copy(dst, src) copies fields without children.
 * InitAnimator links the Animator to the named entity's sequence once GraphicalEntityName is set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;
using Syriren.Simulation.Databases;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Syriren.Renderer.GraphicalEntities
{
	[TypeConverter(typeof(GraphicalEntityInstanceTypeConverter))]
	[Serializable]
	public class GraphicalEntityInstance
	{
		
		[Browsable(false)]
		internal EventHandler OnSubSceneChanged;
		
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Recursively copies the child tree and gives the clone its own shallow-copied animator.
		/// Other reference members, such as nodecontext, stay shared with the source because
		/// MemberwiseClone copies references.
		/// </summary>
		public static GraphicalEntityInstance Copy(GraphicalEntityInstance source)
		{
			GraphicalEntityInstance new_entity = (GraphicalEntityInstance)source.MemberwiseClone();

			new_entity.Animator = TextureAnimator.ShallowCopy(source.Animator);

			if (source.ChildInstances != null)
			{
				new_entity.ChildInstances = new GraphicalEntityInstanceContainer();
				foreach (GraphicalEntityInstance geinst in source.ChildInstances)
				{
					new_entity.ChildInstances.Add(Copy(geinst));
				}
			}

			return new_entity;
		}

		[ListName("GraphicalEntities")]
		[System.ComponentModel.EditorAttribute(typeof(ListTypeEditor), typeof(UITypeEditor))]
		public string GraphicalEntityName
		{
			get;
			set;
		}
		[System.ComponentModel.EditorAttribute(typeof(ListTypeEditor), typeof(UITypeEditor))]
		[ListName("SubScenes")]
		public string SubScene
		{
			get;
			set;
		}


		[Browsable(false)]
		[XmlIgnore]
		public float SortOrder
		{
			get;
			set;
		}

		public Vector2 Location
		{
			get;
			set;
		}
		public float Rotation
		{
			get;
			set;
		}
		public Vector2 Size
		{
			get;
			set;
		}

		public float XParallax
		{
			get;
			set;
		}
		public float YParallax
		{
			get;
			set;
		}

		public float ZDistance
		{
			get;
			set;
		}

		public GfxBlendMode BlendMode 
		{ 
			get; 
			set; 
		}

		public TextureAddressing UAddressMode
		{
			get;
			set;
		}
		public TextureAddressing VAddressMode
		{
			get;
			set;
		}

		public VisibilityState Visibility {
			get;
			set;
		}

       /// <summary>
       ///  Base Colour, copied to RuntimeColour when the runtime values are resynced
       /// </summary>
       public Color Colour
       {
           get;
           set;
       }


		/// <summary>
		/// Runtime-only state that both serialisers skip. Alpha starts at 1 and is copied, but
		/// ResyncRuntimeValues does not touch it.
		/// </summary>
		[Browsable(false)]
		[NonSerialized]
		[XmlIgnore]
		public TextureAnimator Animator;
		[Browsable(false)]
		[NonSerialized]
		[XmlIgnore]
		public float Alpha;
		[Browsable(false)]
		[NonSerialized]
		[XmlIgnore]
		public Vector2 RuntimeLocation;
		[Browsable(false)]
		[XmlIgnore]
		public Color RuntimeColour;
		[Browsable(false)]
		[NonSerialized]
		[XmlIgnore]
		public float RuntimeRotation;

		public GraphicalProperties GraphicsProperties
		{
			get;
			set;
		}

		/// <summary>
		/// Flag values meant to be combined bitwise.
		/// </summary>
		[Flags]
		public enum GraphicalProperties
		{
			UseSceneColour	= 1,
		}

		public enum GraphicalInstanceType
		{
			GraphicalEntity,
			SubScene,
			Invalid,
		}

        [System.NonSerialized]
        [Browsable(false)]
        [XmlIgnore]
        public Syriren.NodeGraph.NodeGraphContext nodecontext = new NodeGraph.NodeGraphContext();


        [XmlIgnore]
		public GraphicalEntityInstanceContainer ChildInstances
		{
			get;
			set;
		}

		public bool Locked
		{
			get;
			set;
		}

		public enum VisibilityState
		{
			Visible,
			Hidden
		}



		/// <summary>
		/// Defaults are unit size at the origin, white, opaque, clamped addressing and visible. The
		/// runtime copies are synced last so they match these values.
		/// </summary>
		public GraphicalEntityInstance()
		{
			Name = "EntityInstance";
			Location = Vector2.Zero;
			Size = Vector2.One;
			ZDistance = 0.0f;
			SortOrder = 0.0f;
			Animator = new TextureAnimator();
			Locked = false;
			Alpha = 1.0f;
			Colour = Color.White;
			Rotation = 0.0f;
			UAddressMode = TextureAddressing.Clamp;
			VAddressMode = TextureAddressing.Clamp;

			Visibility = VisibilityState.Visible;
			
			ResyncRuntimeValues();
			
		}

		/// <summary>
		/// Copy constructor that goes through Copy(dst, src), so the new instance starts without
		/// children.
		/// </summary>
		public GraphicalEntityInstance(GraphicalEntityInstance src)
		{
			Copy(this, src);
		}
		
		/// <summary>
		/// Copies values one by one and gives dst its own animator and node context. ChildInstances
		/// is set to null, so this path never carries children over.
		/// </summary>
		public static void Copy(GraphicalEntityInstance dst, GraphicalEntityInstance src)
		{
			// String.Copy throws on a null Name, whereas GraphicalEntityName is checked for null
			// first.
			dst.Name = String.Copy(src.Name);
			dst.Location = src.Location;
			dst.Size = src.Size;
			dst.ZDistance = src.ZDistance;
			dst.SortOrder = src.SortOrder;
			dst.BlendMode = src.BlendMode;
			
			if (src.GraphicalEntityName != null)
			{
				dst.GraphicalEntityName = String.Copy(src.GraphicalEntityName);
			}
			else
			{
				dst.GraphicalEntityName = null;
			}

			dst.Animator = new TextureAnimator();
			dst.Animator.Copy(src.Animator);
            dst.Locked = src.Locked;



			dst.Alpha = src.Alpha;
			dst.Rotation = src.Rotation;
			dst.Colour = src.Colour;


			dst.RuntimeRotation = src.RuntimeRotation;
			dst.RuntimeColour = src.RuntimeColour;
			dst.RuntimeLocation = src.RuntimeLocation;
			
			dst.UAddressMode = src.UAddressMode;
			dst.VAddressMode = src.VAddressMode;
			
			dst.SubScene = src.SubScene;

			dst.XParallax = src.XParallax;
			dst.YParallax = src.YParallax;

            dst.nodecontext = new NodeGraph.NodeGraphContext(src.nodecontext);
			dst.ChildInstances = null;
			dst.Visibility = src.Visibility;
			dst.GraphicsProperties = src.GraphicsProperties;
		}

		/// <summary>
		/// Looks up the entity by GraphicalEntityName; if none is found, the animator is left
		/// untouched.
		/// </summary>
		public void InitAnimator(Database db)
		{
			GraphicalEntity e = db.GetGraphicalEntityByName(this.GraphicalEntityName);
			if (e != null)
			{
				GraphicalSequence seq = e.Sequence;
				this.Animator.Initialise(db, seq);
                this.Animator.Entity = e;
			}
		}

		public override string ToString()
		{
			// Generates the text shown in the combo box
			return this.Name;
		}

		/// <summary>
		/// Copies the designer location, rotation and colour into the runtime fields of this
		/// instance and every descendant, discarding any runtime changes.
		/// </summary>
		public void ResyncRuntimeValues()
		{
			RuntimeLocation = Location;
			RuntimeRotation = Rotation;
			RuntimeColour = Colour;
			
			if (ChildInstances != null)
			{
				foreach (GraphicalEntityInstance i in ChildInstances)
				{
					i.ResyncRuntimeValues();
				}
			}
		}

		
	}
}
