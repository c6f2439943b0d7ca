/*
 * Specializes the generic instance manager for TrickLabel, adding no members.
 */
using UnityEngine;
using Beldera.Terrain;
using ValueAnimator;
using TMPro;

public class TrickLabelManager : InstanceManager<TrickLabel> {

}
