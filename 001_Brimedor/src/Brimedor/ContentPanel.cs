/*
 * Serializable wrapper around one UI game object that reports whether it exists and is active,
 * caches its Transform on first use, and shows, hides or toggles it, logging an error when no
 * object is assigned.
 */
using System;
using JetBrains.Annotations;
using Brimedor.Village.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor {
    [Serializable]
    public class ContentPanel {
        [SerializeField]
        private GameObject content;
        [SerializeField]
        private Transform transform;

        public ContentPanel() {
        }

        public GameObject Content {
            get { return content; }
            set { content = value; }
        }

        public bool IsActive {
            get { return HasContent && Content.activeInHierarchy; }
        }

        public bool HasContent {
            get { return Content != null; }
        }

        public Transform Transform {
            get {
                // Filled lazily from Content, so Content must be assigned by the first read unless
                // a Transform was set directly.
                if (transform == null) {
                    transform = Content.transform;
                }

                return transform;
            }
            set { transform = value; }
        }

        public void SetActive(bool isToggled)
        {
            if (Content != null) {
                Content.SetActive(isToggled);
            } else {
                Log.ErrorNullRef("GUI", this + ".Content", content);
            }
        }
        [UsedImplicitly]
        public void Toggle() {
            // Flips activeSelf, not the activeInHierarchy that IsActive reports: under an inactive
            // parent IsActive is false while Toggle still hides the object.
            SetActive(!Content.activeSelf);
        }
    }
}
