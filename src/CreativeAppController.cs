/*
 * Holds per-FX replacement audio clips and plays effects with them, but only when the meta
 * definition has a creative app definition.
 */
using UnityEngine;
using OHM.UnityToolkit;
using System.Collections.Generic;

public class CreativeAppController : UniqueInstance<CreativeAppController> {

	[SerializeField] private AppController app;


	private Dictionary<FX, AudioClip> sfxOverrides = new Dictionary<FX, AudioClip>();

	


	public bool Available {
		get {
			return app.metaDef.creativeAppDef != null;
		}
	}

	public CreativeAppDef Def {
		get {
			return app.metaDef.creativeAppDef;
		}
	}


	/// <summary>
	/// A null clip clears the override, so lookups never yield a null clip.
	/// </summary>
	public void SetSfxOverride(FX fx, AudioClip clip) {
		if (clip == null) {
			sfxOverrides.Remove(fx);
		} else {
			sfxOverrides[fx] = clip;
		}
	}

	public void TryPlayReplacedFx(FX fx, Transform spawnerObj = null, Transform otherParent = null) {
		if (fx == null) {
			return;
		}

		AudioClip clip;
		// The override is set on a clone, so the passed FX keeps its own clip; the clone is
		// destroyed afterwards.
		if(Available && fx.soundFx != null && sfxOverrides.TryGetValue(fx, out clip)) {
			FX instance = Instantiate(fx);
			instance.soundFx.clip = clip;
			FX.TryPlayInstance(instance, spawnerObj, otherParent);
			Destroy(instance.gameObject);
		} else {
			FX.TryPlayInstance(fx, spawnerObj, otherParent);
		}
	}
	

}
