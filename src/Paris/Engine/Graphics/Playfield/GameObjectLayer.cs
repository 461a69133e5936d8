/*
 * Keeps the active scene's game objects in one list and drives them through Init, Load, per-frame
 * Tick and PostTick, rendering and Uninit. Each entry pairs an object with a flag that separates
 * placed objects from objects added during play, and Reset, Uninit and removal use that flag to
 * drop the spawned ones. Objects are built from content templates or from types and get a unique
 * name from this same layer. The list can be sorted by priority, vertical position and name. The
 * content readers rebuild the layer and its entries, and every entry constructor asks the active
 * scene's layer for a name, so a scene with a playfield must be active while they run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Scene;
using Paris.Engine.Context;
using Paris.Engine.System.Helper;
using Paris.System.Helper;

namespace Paris.Engine.Graphics.Playfield
{
    public class GameObjectLayer : Layer
    {
        /// <summary>
        /// One comparer instance holds no state, so it serves every SortGameObjects call.
        /// </summary>
        GameObjectComparer m_objectComparer = new GameObjectComparer();

        /// <summary>
        /// One list entry: a game object plus whether it belongs to the saved layout. The
        /// constructors differ only in where the object comes from.
        /// </summary>
        public class GameObjectData
        {
            public GameObject2d m_gameObject;

            /// <summary>
            /// Chains to the template constructor first, so the object is fully built and named
            /// before the flag is overridden.
            /// </summary>
            public GameObjectData(string i_sTemplateName, bool i_bSaveable)
                : this(i_sTemplateName)
            {
                m_bSaveable = i_bSaveable;
            }

            public string m_sGameObjectTemplate = "";
            /// <summary>
            /// Reset, and Uninit through ProcessRemoval(true), uninitialise and remove every entry
            /// where this is false.
            /// </summary>
            public bool m_bSaveable = true; // False if the object is spawned in game

            /// <summary>
            /// Loads the template through the context manager, creates an instance of the class it
            /// names, and copies the file, type and class fields into it. Filename is copied before
            /// the name is generated because GenerateObjectName derives the name from it.
            /// Class-scope properties are applied last, and GameObjectDataReader may then apply
            /// instance properties on top of them.
            /// </summary>
            public GameObjectData(string i_sTemplateName)
            {
                m_sGameObjectTemplate = i_sTemplateName;

                GameObject2d objectTemplate = ContextManager.Singleton().LoadContent<GameObject2d>(m_sGameObjectTemplate);
                Type type = Helpers.GetType(objectTemplate.ClassName);
                m_gameObject = (GameObject2d)Activator.CreateInstance(type);
                m_gameObject.Filename = objectTemplate.Filename;
                m_gameObject.ObjectType = objectTemplate.ObjectType;
                m_gameObject.ClassName = objectTemplate.ClassName;
                m_gameObject.Name = Scene2d.Active.Playfield.GOLayer.GenerateObjectName(m_gameObject);
                m_gameObject.InitProperties(objectTemplate.GetProperties(GameObjectAttributes.PropertyScope.PS_Class));
            }

            /// <summary>
            /// Builds the object directly from a type, so no template is loaded and the file and
            /// object type stay empty. The type's full name is stored as both the template and the
            /// class name.
            /// </summary>
            public GameObjectData(Type i_type)
            {
                m_sGameObjectTemplate = i_type.FullName;
                m_gameObject = (GameObject2d)Activator.CreateInstance(i_type);
                m_gameObject.Name = Scene2d.Active.Playfield.GOLayer.GenerateObjectName(m_gameObject);
                m_gameObject.Filename = "";
                m_gameObject.ObjectType = "";
                m_gameObject.ClassName = i_type.FullName;
            }

            /// <summary>
            /// Wraps an object that already exists without renaming it. It counts as spawned, so
            /// Reset and Uninit will drop it.
            /// </summary>
            public GameObjectData(GameObject2d i_gameObject)
            {
                m_gameObject = i_gameObject;
                m_bSaveable = false;
            }

            /// <summary>
            /// MemberwiseClone is shallow: the copy refers to the same GameObject2d, so changes to
            /// the object show through both entries.
            /// </summary>
            public GameObjectData Clone()
            {
                return (GameObjectData)MemberwiseClone();
            }
        }

        /// <summary>
        /// Orders by ObjectPriority ascending, then by Position.Y ascending, then by name. Example:
        /// two objects of equal priority at Y 40 and Y 10 sort with the Y 10 object first, and
        /// equal Y values fall back to comparing the names as strings.
        /// </summary>
        private class GameObjectComparer : IComparer<GameObjectData>
        {
            public int Compare(GameObjectData first, GameObjectData second)
            {
                if (first.m_gameObject.ObjectPriority != second.m_gameObject.ObjectPriority)
                {
                    if (first.m_gameObject.ObjectPriority > second.m_gameObject.ObjectPriority)
                    {
                        return 1;
                    }
                    return -1;
                }

                if (first.m_gameObject.Position.Y != second.m_gameObject.Position.Y)
                {
                    float firstY = first.m_gameObject.Position.Y;
                    return firstY.CompareTo(second.m_gameObject.Position.Y);
                }

                // The name tie-break keeps the order the same between sorts, since List.Sort is
                // not stable and ValidateObjectName keeps names distinct.
                return first.m_gameObject.Name.CompareTo(second.m_gameObject.Name);
            }
        }

        /// <summary>
        /// The list lives on Scene2d.Active rather than in the layer, so every member works on
        /// whichever scene is active at the moment of the call.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public List<GameObjectData> GameObject2dList
        {
            get { return Scene2d.Active.GameObject2dList; }
            set { Scene2d.Active.GameObject2dList = value; }
        }

        public GameObjectLayer()
        {
        }

        /// <summary>
        /// Initialises every entry already in the list. Entries added later are initialised on
        /// demand by Tick.
        /// </summary>
        public override void Init()
        {
            base.Init();

            for (int i = 0; i < GameObject2dList.Count; i++)
            {
                GameObject2dList[i].m_gameObject.Init();
            }
        }

        public override void Load()
        {
            base.Load();

            for (int i = 0; i < GameObject2dList.Count; i++)
            {
                GameObject2dList[i].m_gameObject.Load();
            }
        }

        public override void Uninit()
        {
            base.Uninit();

            // Removes marked and spawned entries first, and ProcessRemoval uninitialises them. The
            // loop below therefore uninitialises only what remains, and nothing is uninitialised
            // twice.
            ProcessRemoval(true);

            for (int i = 0; i < GameObject2dList.Count; i++)
            {
                GameObject2dList[i].m_gameObject.Uninit();
            }
        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);

            // The count is taken once, so objects appended during this frame's Init or Tick calls
            // are neither initialised nor ticked until the next frame.
            int objCount = GameObject2dList.Count;

            for (int i = 0; i < objCount; i++)
            {
                GameObject2d obj = GameObject2dList[i].m_gameObject;
                
                // Entries from AddGameObject or from content arrive uninitialised and get Init,
                // then Load, here before their first Tick.
                if (!obj.Initialized)
                {
                    obj.Init();
                    obj.Load();
                }
            }

            // NOTE: this needs go after the init call above... child objects(spawned objects) will get created right after other objects in initialization
            Scene2d scene = Scene2d.Active;
            // Stops early once the scene captured above reports it is inactive, so no later object
            // is ticked after a tick deactivates the scene.
            for (int i = 0; i < objCount && scene.IsActive; i++)
            {
                GameObject2d obj = GameObject2dList[i].m_gameObject;
                                
                if (obj.Active)
                {
                    obj.Tick(gameTime);
                }
            }
        }

        /// <summary>
        /// Call the post tick for an object. This is good for removing spawned objects and to setup children & parents after spawning
        /// </summary>
        public override void PostTick()
        {
            base.PostTick();

            // Removal runs before the post ticks, so objects marked during Tick are uninitialised
            // and gone before PostTick or the child-link passes reach them.
            ProcessRemoval(false);

            // PostTick must not add or remove list entries, because the foreach enumerator throws
            // InvalidOperationException once the list changes.
            foreach(GameObjectData data in GameObject2dList)
            {
                GameObject2d obj = data.m_gameObject;

                if (obj.Active && obj.Initialized)
                {
                    obj.PostTick();
                }
            }

            // now do the updates to the child links
            bool bIsDone = false;
            // Repeats whole passes until no UpdateChildLink call returns true, so a link that
            // depends on another object's link settles after that one has updated. The loop ends
            // only when every active, initialised object reports no change in the same pass.
            while (bIsDone == false)
            {
                bIsDone = true;

                foreach (GameObjectData data in GameObject2dList)
                {
                    GameObject2d obj = data.m_gameObject;

                    if (obj.Active && obj.Initialized && obj.UpdateChildLink())
                    {
                        bIsDone = false;
                    }
                }
            }
        }

        private void ProcessRemoval(bool i_bRemoveSpawnedObjects)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            // With true it also removes every spawned entry, which Uninit relies on.
            for (int i = GameObject2dList.Count - 1; i >= 0; --i)
            {
                if (GameObject2dList[i].m_gameObject.MarkForRemove || ((i_bRemoveSpawnedObjects) && (GameObject2dList[i].m_bSaveable == false)))
                {
                    GameObject2dList[i].m_gameObject.Uninit();
                    GameObject2dList.RemoveAt(i);
                }
            }
        }

        public override void Render()
        {
            base.Render();

            // Unset selects the catch-all pass described below.
            Render(PrioritySettings.Priority.Unset);
        }

        public void Render(PrioritySettings.Priority i_priorityToRender)
        {
            if (Hidden == false)
            {
                Renderer renderer = Renderer.Singleton;
                // Negating the camera position shifts the world opposite to the camera's movement.
                Vector2 camOffset = -Scene2d.Active.GameCamera.Position2D;

                // Restarts the renderer's batch with the camera offset and BackToFront sorting, so
                // the objects drawn below are ordered by layer depth rather than by list order.
                // Afterwards the batch is restarted without the sort mode for whatever draws next.
                renderer.End();
                renderer.Begin(false, camOffset, SpriteSortMode.BackToFront);

                foreach (GameObjectData data in GameObject2dList)
                {
                    GameObject2d obj = data.m_gameObject;

                    if (obj.Active)
                    {
                        PrioritySettings.Priority priorityToRender = obj.ObjectPriority;
                        bool renderNow = i_priorityToRender == priorityToRender;

                        // With Unset, objects of the five listed priorities draw as well as Unset
                        // objects, and any other priority is skipped. Example: Render(Top) draws
                        // only Top objects, while Render() draws Bottom, Default and Top objects
                        // in one pass.
                        if ((renderNow == false) && (i_priorityToRender == PrioritySettings.Priority.Unset))
                        {
                            if ((priorityToRender == PrioritySettings.Priority.BottomMost) ||
                                (priorityToRender == PrioritySettings.Priority.Bottom) ||
                                (priorityToRender == PrioritySettings.Priority.Default) ||
                                (priorityToRender == PrioritySettings.Priority.Top) ||
                                (priorityToRender == PrioritySettings.Priority.TopMost))
                            {
                                renderNow = true;
                            }
                        }

                        // Active objects are still skipped until they are initialised; Tick
                        // initialises and loads them.
                        if (obj.Initialized)
                        {
                            if (renderNow)
                            {
                                obj.Render();
                            }
                        }
                    }
                }

                renderer.End();
                renderer.Begin(false, camOffset);
            }
        }

        public override void RenderDebug()
        {
            base.RenderDebug();

            // Draws debug output for every object, without the Hidden, Active or Initialized
            // checks that Render uses.
            foreach (GameObjectData data in GameObject2dList)
            {
                GameObject2d obj = data.m_gameObject;
                obj.RenderDebug();
            }
        }

        public override void RenderEditor()
        {
            base.Render();

            if (Hidden == false)
            {
                foreach (GameObjectData data in GameObject2dList)
                {
                    GameObject2d obj = data.m_gameObject;
                    obj.RenderEditor();
                }
            }
        }

        public override void Reset()
        {
            base.Reset();

            // The first pass uninitialises and removes spawned entries, and the second resets the
            // saved entries that remain. Removal comes first, so spawned objects are never reset.
            for (int i = GameObject2dList.Count - 1; i >= 0; i--)
            {
                if (GameObject2dList[i].m_bSaveable == false)
                {
                    GameObject2dList[i].m_gameObject.Uninit();
                    GameObject2dList.RemoveAt(i);
                }
            }

            for (int i = GameObject2dList.Count - 1; i >= 0; i--)
            {
                if (GameObject2dList[i].m_bSaveable)
                {
                    GameObject2dList[i].m_gameObject.Reset();
                }
            }
        }

        /// <summary>
        /// Position is set before Init so initialisation sees the placement, and Load then Reset
        /// follow Init. The entry comes from a template, so it is saveable and survives Reset.
        /// </summary>
        public GameObjectData CreateObject(string i_sFilename, Vector2 i_vPos)
        {
            GameObject2dList.Add(new GameObjectData(i_sFilename));
            GameObjectData newObj = GameObject2dList[GameObject2dList.Count - 1];

            newObj.m_gameObject.Position2D = i_vPos;
            newObj.m_gameObject.Init();
            newObj.m_gameObject.Load();

            newObj.m_gameObject.Reset();
            return newObj;
        }

        /// <summary>
        /// The object is not initialised here; the next Tick calls Init and Load on it. The entry
        /// counts as spawned, so Reset and Uninit discard it.
        /// </summary>
        public void AddGameObject(GameObject2d i_gameObject)
        {
            GameObject2dList.Add(new GameObjectData(i_gameObject));
        }

        /// <summary>
        /// Matches by reference and removes only the first match, uninitialising it first. An
        /// object that is not in the list is ignored.
        /// </summary>
        public void RemoveGameObject(GameObject2d i_pGameObject)
        {
            for (int i = 0; i < GameObject2dList.Count; i++)
            {
                if (GameObject2dList[i].m_gameObject == i_pGameObject)
                {
                    GameObject2dList[i].m_gameObject.Uninit();
                    GameObject2dList.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively through ToLower. The object itself is skipped, so keeping
        /// its own name is not a clash.
        /// </summary>
        public bool IsNameInUse(GameObject2d i_gameObject, string i_sName)
        {
            for (int i = 0; i < GameObject2dList.Count; i++)
            {
                if (i_gameObject != GameObject2dList[i].m_gameObject)
                {
                    if (i_sName.ToLower() == GameObject2dList[i].m_gameObject.Name.ToLower())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An empty name is replaced by a generated one. Example: if "Crate" is taken, this tries
        /// "Crate_001", then "Crate_002", and so on; the suffix pads to three digits and simply
        /// grows past 999.
        /// </summary>
        public string ValidateObjectName(GameObject2d i_gameObject, string i_sName)
        {
            if (i_sName == "")
            {
                return GenerateObjectName(i_gameObject);
            }

            string sNewName = i_sName;
            if (IsNameInUse(i_gameObject, sNewName))
            {
                int nSuffix = 1;
                string sSuffixedName = string.Format("{0}_{1:000}", i_sName, nSuffix);
                while (IsNameInUse(i_gameObject, sSuffixedName))
                {
                    nSuffix++;
                    sSuffixedName = string.Format("{0}_{1:000}", i_sName, nSuffix);
                }

                sNewName = sSuffixedName;
            }

            return sNewName;
        }

        /// <summary>
        /// Uses the object's file name as the base, or its class name when the file name is empty.
        /// A type name is never empty, so the call back into ValidateObjectName does not loop back
        /// here.
        /// </summary>
        public string GenerateObjectName(GameObject2d i_gameObject)
        {
            string filteredString = PathManager.GetFilename(i_gameObject.Filename, true);
            if (filteredString == "")
            {
                filteredString = i_gameObject.GetType().Name;
            }

            return ValidateObjectName(i_gameObject, filteredString);
        }

        public void SortGameObjects()
        {
            GameObject2dList.Sort(m_objectComparer);
        }

        public class GameObjectLayerReader : Microsoft.Xna.Framework.Content.ContentTypeReader<GameObjectLayer>
        {
            /// <summary>
            /// Reuses the instance that content loading passes in, or creates one, and reads only
            /// the fields of the Layer base type into it.
            /// </summary>
            protected override GameObjectLayer Read(ContentReader input, GameObjectLayer existingInstance)
            {
                GameObjectLayer goLayer = existingInstance;
                if (goLayer == null)
                {
                    goLayer = new GameObjectLayer();
                }

                input.ReadRawObject<Layer>(goLayer);

                return goLayer;
            }
        }
    }

    public class GameObjectDataReader : Microsoft.Xna.Framework.Content.ContentTypeReader<GameObjectLayer.GameObjectData>
    {
        protected override GameObjectLayer.GameObjectData Read(ContentReader input, GameObjectLayer.GameObjectData existingInstance)
        {
            // The string is tried as a type name first, and if it does not resolve it is treated
            // as a template to load.
            string type = input.ReadString();
            GameObjectLayer.GameObjectData gameObjectData = null;
            Type t = Helpers.GetType(type);
            if (t != null)
            {
                gameObjectData = new GameObjectLayer.GameObjectData(t);
            }
            else
            {
                gameObjectData = new GameObjectLayer.GameObjectData(type);
            }

            // The instance properties read here are applied on top of any class properties that
            // came from the template.
            List<PropertyData> properties = input.ReadObject<List<PropertyData>>();
            gameObjectData.m_gameObject.InitProperties(properties);

            return gameObjectData;
        }
    }
}
