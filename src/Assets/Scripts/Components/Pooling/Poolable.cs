/*
 * Switches a GameObject between a pooled state (detached, parked at a fixed position and inactive)
 * and an active state in which every BaseComponent on it is enabled and activated. Pooled starts
 * true in Awake, so the first Activate runs the full path. Activate and Deactivate each act only
 * when the flag shows the opposite state. Deactivation also reaches every Poolable beneath the
 * object.
 */
#region Using Directives

using System.Collections.Generic;

using WelmeVex.Helpers.Enums;

using UnityEngine;

#endregion

namespace WelmeVex.Components.Pooling
{
    public class Poolable : BaseComponent
    {
        #region Properties
        public bool             PoolImmediate;
        public PoolableType     PoolableType;
        #endregion

        #region Members
        private List<BaseComponent> _components = new List<BaseComponent>(10);
        private List<Poolable>      _poolableComponents = new List<Poolable>(4);
        #endregion

        #region Accessors

        protected List<BaseComponent> Components
        {
            get
            {
                // GetComponents refills the list on each read, so it reflects components added or
                // removed since the last call.
                this.GetComponents(this._components);
                return this._components;
            }
        }

        public virtual int PoolableKey
        {
            get { return (int)PoolableType; }
        }

        public bool Pooled { get; private set; }
        #endregion

        #region Methods
        protected override void Awake()
        {
            this.Pooled = true;
            base.Awake();
        }

        protected override void Start()
        {
            if (this.PoolImmediate)
            {
                Deactivate();
            }
            base.Start();
        }

        public override void Activate()
        {
            base.Activate();

            if (this.Pooled)
            {
                gameObject.SetActive(true);

                List<BaseComponent> components = this.Components;
                BaseComponent component;

                for (int i = 0; i < components.Count; i++)
                {
                    component = components[i];
                    component.enabled = true;

                    // Skipping itself avoids calling back into this same Activate.
                    if (component != this)
                    {
                        component.Activate();
                    }
                }

                this.Pooled = false;
            }
        }
            
        public override void Deactivate()
        {
            base.Deactivate();
            
            if (!this.Pooled)
            {
                // Set before the child pass so that when GetComponentsInChildren returns this
                // object too, its own Deactivate call does nothing.
                this.Pooled = true;
                
                // Detaching keeps this object's own children under it, so the recursive pass below
                // still finds them.
                transform.SetParent(null, false);
                transform.position = Helpers.Constants.Poolable.PooledPosition;
                gameObject.SetActive(false);

                for (int i = 0; i < this.Components.Count; i++)
                {
                    BaseComponent component = this.Components[i];

                    if (component != this)
                    {
                        component.Deactivate();
                    }
                }

                this.RecursiveDeactivate();
            }
        }

        public void RecursiveDeactivate()
        {
            this._poolableComponents.Clear();

            // The true argument includes inactive children, which matters because this GameObject
            // has just been deactivated.
            this.GetComponentsInChildren<Poolable>(true, this._poolableComponents);

            // Checked in case we called this from RecursiveDeactivate
            for (int i = 0; i < this._poolableComponents.Count; i++)
            {
                this._poolableComponents[i].Deactivate();
            }

            this._poolableComponents.Clear();
        }
        #endregion
    }   
}
