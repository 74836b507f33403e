/*
 * Named view layers, ordered from background to most-top, linked by attribute to ViewConfig's
 * layer.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EVLAVIK
{
    [PropertyToEnum(typeof(ViewConfig), "layer")]
    public enum ViewLayer
	{
		BackgroundLayer,
		ForegroundLayer,
		NormalLayer,
		PopupLayer,
		TopLayer,
		MostTopLayer,
	}
}
