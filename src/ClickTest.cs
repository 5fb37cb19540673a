/*
 * Each frame, prints the id of any click reported by this object's AnimationFX component.
 */
using System;
using UnityEngine;

[Serializable]
public class ClickTest : UnityEngine.MonoBehaviour{
	
	protected AnimationFX anim;
	
	public void Start(){
		// Start runs before the first Update, so anim is set before Update reads it.
		anim = ((AnimationFX)GetComponent(typeof(AnimationFX)));
	}
	
	public void Update(){
		if (anim.HasClick) MonoBehaviour.print(anim.Click.id);
	}
}
