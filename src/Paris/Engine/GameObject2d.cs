/*
 * Base class for scene objects. It tracks position and the initial position, captured from every
 * Position assignment made before Init, and a Dirty flag that moves linked children by their
 * parent's displacement. It also holds class and instance draw priorities, which feed a render
 * depth, and a short ring of recent hit IDs so one DamageInfo is processed once. Properties tagged
 * with GameObjectAttributes are exported and re-applied by name through reflection.
 * EditorObjectReader builds an object from a type name plus a PropertyData list before Init, so a
 * loaded Position becomes the position Reset returns to.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Paris.Damage;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Helper;
using Paris.System.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Paris.Engine
{
    /// <summary>
    /// The converter limits the editor property grid to properties tagged with
    /// GameObjectAttributes.
    /// </summary>
    [TypeConverter(typeof(GameObject2dConverter))]
    public class GameObject2d : ParisObject
    {
        /// <summary>
        /// Size of the recent-hit ring: after 8 newer distinct hits, an ID falls out and would be
        /// processed again.
        /// </summary>
        private const int MAX_HITS_SAVED = 8;
        bool m_bActive = true;
        bool m_bInitialized;
        bool m_bDisposed;
        GameObject2d m_link = null;
        /// <summary>
        /// The parent's position when this object last followed it; UpdateLink moves the object by
        /// the difference from it.
        /// </summary>
        Vector3 m_vLinkPreviousPos = Vector3.Zero;
        string m_sName = "";
        bool m_bHorizontalFlipped;
        /// <summary>
        /// A value of 0 means unset; ObjectPriority then falls back to the class priority.
        /// </summary>
        PrioritySettings.Priority m_instancePriority;
        Vector3 m_vPosition = Vector3.Zero;
        /// <summary>
        /// Updated by every Position assignment before Init and restored by Reset.
        /// </summary>
        Vector3 m_vInitialPos = Vector3.Zero;
        bool m_bMarkForRemove;
        bool m_bDirty;
        PrioritySettings.Priority m_classPriority = PrioritySettings.Priority.Default;
        bool m_bSelected;
        bool m_bLocked;
        /// <summary>
        /// Reset fills every slot with -1, a value no DamageInfo ID takes, since IDs count up from
        /// 0.
        /// </summary>
        int[] m_hitsProcessed = new int[MAX_HITS_SAVED];
        List<GameObject2d> m_child = new List<GameObject2d>();
        string m_sClassName = "";
        string m_sFilename = "";
        string m_sObjectType = "";



        public string Filename
        {
            get { return m_sFilename; }
            set { m_sFilename = value; }
        }
        public bool Disposed
        {
            get { return m_bDisposed; }
        }

        public string ObjectType
        {
            get { return m_sObjectType; }
            set { m_sObjectType = value; }
        }

        public string ClassName
        {
            get { return m_sClassName; }
            set { m_sClassName = value; }
        }

        public bool Selected
        {
            get { return m_bSelected; }
            set { m_bSelected = value; }
        }
        public bool Locked
        {
            get { return m_bLocked; }
            set { m_bLocked = value; }
        }

        /// <summary>
        /// The setter keeps the current Z and goes through Position, so the Dirty and
        /// initial-position rules apply.
        /// </summary>
        public Vector2 Position2D
        {
            get { return new Vector2(Position.X,Position.Y); }
            set { Position= new Vector3(value.X,value.Y,Position.Z); }
        }
        
        [Description("Gameobject Position")]
        [Category("Instance")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        public virtual Vector3 Position
        {
            get { return m_vPosition; }
            // Dirty is set only on a real change, so assigning the same value does not move
            // children.
            set
            {
                if (m_vPosition != value)
                {
                    m_vPosition = value;
                    Dirty = true;
                }
                // The initial position is recorded on every assignment before Init, even an
                // unchanged one, so the last assignment made before Init wins.
                if (!Initialized)
                {
                    m_vInitialPos = value;
                }
            }
        }


        public bool MarkForRemove
        {
            get { return m_bMarkForRemove; }
            set { m_bMarkForRemove = value; }
        }

        public virtual bool FacingRight { get { return true; } }


        /// <summary>
        /// Screen-relative position: an object at (500,300) with the camera at (400,0) gives
        /// (100,300).
        /// </summary>
        public virtual Vector2 PositionGameView
        {
            get { return Position2D - Scene2d.Active.GameCamera.Position2D; }
        }

        [EnumType(typeof(PrioritySettings.Priority))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Class)]
        [Category("Class")]
        [Description("Class priority. Instance has precedence when changed.")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public int ClassPriority
        {
            get { return((int)m_classPriority); }
            set { m_classPriority = (PrioritySettings.Priority)value;  }
        }
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        [Category("Instance")]
        [Description("Instance priority. Override class priority.")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [EnumType(typeof(PrioritySettings.Priority))]
        public int InstancePriority
        {
            get { return ((int)m_instancePriority); }
            set { m_instancePriority = (PrioritySettings.Priority)value; }
        }

        public virtual PrioritySettings.Priority ObjectPriority
        {
             get 
            {
                // The instance value wins when nonzero. With instance 0 and class 3, the class
                // value 3 is used; with both 0, Default is used.
                if (m_instancePriority != 0)
                    return m_instancePriority;
                else if (m_classPriority != 0)
                    return m_classPriority;
                else
                    return PrioritySettings.Priority.Default;
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]     
        [Description("Gameobject Name")]
        [Category("Instance")]
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        // gameobject parent
        public GameObject2d Link
        {
            get { return m_link; }
            set
            {
                // Moves this object from the old parent's Child list to the new one's; assigning
                // null only detaches.
                if (m_link != value)
                {
                    if (m_link != null) m_link.Child.Remove(this);   //remove this child of GameObject2d parent childs
                    m_link = value;
                    if (value != null) m_link.Child.Add(this);
                }

                if (m_link != null)
                {
                    // The check compares the parent with the parent's own Link, so it catches A
                    // linked to B while B is linked to A.
                    Assert.Throw(m_link != m_link.Link, "Circular link");
                    // Taking the parent's current position as the baseline keeps the existing
                    // offset instead of making the child jump.
                    m_vLinkPreviousPos = m_link.Position;

                }
            }
        }

        public bool Initialized
        {
            get { return m_bInitialized; }
        }

        public virtual bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public bool Dirty
        {
            get { return m_bDirty; }
            set { m_bDirty = value; }
        }

        /// <summary>
        /// Link keeps this list up to date; adding or removing entries directly skips Link's
        /// bookkeeping.
        /// </summary>
        public List<GameObject2d> Child
        {
            get { return m_child; }
            set { m_child = value; }
        }

        public virtual bool HorizontalFlipped
        {
            get { return m_bHorizontalFlipped; }
            set { m_bHorizontalFlipped = value; }
        }

        /// <summary>
        /// Once Initialized is set, Position assignments no longer change the position Reset goes
        /// back to.
        /// </summary>
        public override void Init()
        {
            base.Init();

            m_bDisposed = false;
            m_bInitialized = true;
        }

        public virtual void Load()
        {

        }

        /// <summary>
        /// Position is restored last; if the object had moved, Dirty is set, so children follow on
        /// the next UpdateChildLink.
        /// </summary>
        public virtual void Reset()
        {
            Active = true;
            HorizontalFlipped = false;
            for (int i = 0; i < MAX_HITS_SAVED; ++i)
            {
                m_hitsProcessed[i] = -1;
            }
            Position = m_vInitialPos;
        }

        public virtual void Tick(GameTime i_gameTime)
        {
        }

        public virtual void PostTick()
        {

        }

        /// <summary>
        /// The default accepts every contact, and CollisionManager treats true as remain enabled.
        /// </summary>
        public virtual bool OnCollision(RigidBody i_bodyContact)
        {
            return true;
        }

        public virtual bool UpdateChildLink()
        {

            // Runs only when this object moved. Each child shifts by this object's displacement,
            // and then this object's Dirty is cleared, so it must run after the move and before
            // anything else clears Dirty.
            if (Dirty)
            {
                bool childDirty = false;

                foreach (GameObject2d childObject in Child)
                {
                    if (childObject.UpdateLink())
                    {
                        childDirty = true;
                    }
                }


                Dirty = false;

                // True when some child moved, so the caller knows those children have Dirty set
                // for their own UpdateChildLink.
                return childDirty;
            }

            return false;
        }

        public virtual bool UpdateLink()
        {
            // Example: the parent moves from (10,0,0) to (15,2,0) with a saved baseline of
            // (10,0,0), so this object moves by (5,2,0) and the baseline becomes (15,2,0).
            if (Link != null && Link.Dirty)
            {
                Vector3 linkPos = Link.Position;
                Vector3 toMove = linkPos - m_vLinkPreviousPos;
                Position += toMove;
                m_vLinkPreviousPos = linkPos;
                // Returns this object's Dirty flag, which stays as it was when the displacement is
                // zero.
                return Dirty;
            }

            return false;
        }

        public virtual List<AnimatedObject2dData.HitBox> GetActiveHitBoxes()
        {
            return new List<AnimatedObject2dData.HitBox> { };
        }

        public override void Uninit()
        {
            base.Uninit();
            // Clearing Link takes this object out of its parent's Child list; its own children
            // keep their Link to it.
            Link = null;
            m_bInitialized = false;
            m_bDisposed = true;
        }

        public virtual void Render()
        {

        }

        public virtual void RenderDebug()
        {

        }

        public bool IsVisibleOnScreen()
        {
            Rectangle screenZone = Scene2d.Active.GetScreenZone();
            Rectangle visibilityZone = GetVisibilityZone();
            // Visible when the zones overlap or the visibility zone lies wholly inside the screen
            // zone.
            return (screenZone.Intersects(visibilityZone) || screenZone.Contains(visibilityZone));
        }

        public virtual Rectangle GetVisibilityZone()
        {
            return Rectangle.Empty;
        }

        /// <summary>
        /// Maps screen height to a depth band. With camera Y 0 and screen height 720, an object at
        /// Y 180 gives 1 - 0.25 = 0.75, so the result is the priority's base plus 0.15. Objects
        /// higher on screen get larger values, and anything above or below the screen is clamped to
        /// 0 or 1 before scaling.
        /// </summary>
        public float GetRenderPriority()
        {

            float cameraY = Scene2d.Active.GameCamera.Position.Y;
            float screenY = Graphics.Renderer.Singleton.ScreenSize.Y;
            float pri = 1.0f - ((Position.Y - cameraY) / screenY);

            PrioritySettings.Priority prio = ObjectPriority;


            float posPri = ParisMath.ClampValue(pri, 0, 1.0f);
            posPri = PrioritySettings.RENDER_PRIORITY[(int)prio] + posPri * PrioritySettings.RENDER_PRIORITY_RANGE;
            return posPri;
        }

        public virtual void RenderEditor()
        {

        }

        public virtual Rectangle GetSelectionZone()
        {
            return new Rectangle();
        }

        public virtual string GetEditorTexture()
        {
            return "";
        }
        public virtual void PostCollision(RigidBody i_contact)
        {

        }

        public virtual void HitBoxCollided(GameObject2d i_with, AnimatedObject2dData.HitBoxType i_otherCollisionType, AnimatedObject2dData.HitBoxType i_youCollisionType)
        {

        }

        //notifies that a hit has been received. 
        public virtual bool Hit(GameObject2d i_attacker, DamageInfo i_damageInfo)
        {
            return !HitAlreadyProcessed(i_damageInfo.DamageID);
        }

        /// <summary>
        /// This is not read-only: an ID that is not found is inserted at the front before false is
        /// returned.
        /// </summary>
        protected bool HitAlreadyProcessed(int i_hitID)
        {
            for (int i = 0; i < MAX_HITS_SAVED; ++i)
            {
                if (m_hitsProcessed[i] == i_hitID)
                {
                    return true;
                }
            }
            AddHitToProcessed(i_hitID);

            return false;
        }

        protected void AddHitToProcessed(int i_hitID)
        {
            // Shifts every entry up one slot from index 6 down to 0, dropping slot 7. For example,
            // [a,b,c,d,e,f,g,h] with new x becomes [x,a,b,c,d,e,f,g].
            for (int i = MAX_HITS_SAVED - 2; i >= 0; --i)
            {
                m_hitsProcessed[i + 1] = m_hitsProcessed[i];
            }
            m_hitsProcessed[0] = i_hitID;
        }

        public List<PropertyData> GetProperties(GameObjectAttributes.PropertyScope i_category)
        {
            List<PropertyData> l_props = new List<PropertyData>();

            // Covers public instance properties, inherited ones included; the attribute lookup
            // also follows inheritance.
            PropertyInfo[] props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

            foreach (PropertyInfo prop in props)
            {
                GameObjectAttributes att = (GameObjectAttributes)Attribute.GetCustomAttribute(prop, typeof(GameObjectAttributes), true);

                if (att != null && att.Scope == i_category)
                {
                    // Only properties with both a getter and a setter can be exported and
                    // re-applied; any other tagged property trips the assert.
                    if (prop.CanRead && prop.CanWrite)
                    {
                        l_props.Add(new PropertyData(prop.Name, prop.GetValue(this, null)));
                    }
                    else
                    {
                        Assert.Throw(false, "Property " + prop.Name + " on " + GetType().FullName + " cant read or write.");
                    }

                }

            }

            return l_props;

        }

        /// <summary>
        /// Properties are matched by name on the runtime type, and unknown names are skipped. Each
        /// value must be assignable to the property's type, or reflection's SetValue throws.
        /// </summary>
        public void InitProperties(List<PropertyData> i_propertyList)
        {
            Type me = GetType();
            foreach(PropertyData data in i_propertyList)
            {
                PropertyInfo prop = me.GetProperty(data.Name);
                if (prop != null)
                {
                    prop.SetValue(this, data.PropertyValue, null);
                }
                
            }
        }
    }

    /// <summary>
    /// A name and value pair; the value is held as object, so value types are boxed.
    /// </summary>
    public struct PropertyData
    {
        public string Name;
        public object PropertyValue;

        public PropertyData(string _name, object _value)
        {
            Name = _name;
            PropertyValue = _value;
        }
    }

    public class EditorObjectReader : ContentTypeReader<GameObject2d>
    {
        /// <summary>
        /// Expects a type name string, then a list of PropertyData, each read by
        /// PropertyDataReader. The type needs a public parameterless constructor for Activator.
        /// Properties are applied before Init, so a loaded Position also becomes the initial
        /// position.
        /// </summary>
        protected override GameObject2d Read(ContentReader input, GameObject2d existingInstance)
        {

            string typeName = input.ReadString();

            Type type = Helpers.GetType(typeName);


            GameObject2d gameObject = (GameObject2d)Activator.CreateInstance(type);
            gameObject.ClassName = typeName; // field type is the same that object type for initial gameobjects

            List<PropertyData> l_datas = input.ReadObject<List<PropertyData>>();

            gameObject.InitProperties(l_datas);

            // Filename comes from the content asset name, while ClassName and ObjectType are both
            // the type name that was read.
            gameObject.Filename = input.AssetName;
            gameObject.ObjectType = typeName;

            //1.-create GameObject2d based on the conten type - first string is the type"Enums"
            //2.-call in GameObject2d a function InitProperties with the a list structure named PropertyData
            //3.-properties list are readed from here


            return gameObject;
        }
    }

    public class PropertyDataReader : ContentTypeReader<PropertyData>
    {
        /// <summary>
        /// Reads a name string and then an object written with its own type reader; the order must
        /// match how the content was written.
        /// </summary>
        protected override PropertyData Read(ContentReader input, PropertyData existingInstance)
        {
            PropertyData data;
            data.Name = input.ReadString();
            data.PropertyValue = input.ReadObject<object>();
            return data;
        }
    }
}
