/*
 * A UnityEvent carrying a LotteryStep, serializable so it can appear in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class LotteryEvent : UnityEvent<LotteryStep> { }
