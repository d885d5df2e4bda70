/*
 * Inspector-serializable event that CameraSelector raises with texture width, height and status
 * flag.
 */
using System;
using UnityEngine.Events;

[Serializable] public class CameraEvent : UnityEvent<float, float, int> {}
