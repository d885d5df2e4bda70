/*
 * Base for the level-of-detail classifiers. It defines the SMALL, MIDDLE and LARGE levels, and its
 * Level throws NotImplementedException, so subclasses must override it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class LodLayout : MonoBehaviour
{
    public enum LOD
    {
        SMALL, MIDDLE, LARGE
    }

    #region Properties

    public virtual LOD Level
    {
        get
        {
            throw new NotImplementedException();
        }
    }

    #endregion Properties
}
