/*
 * Keeps one runtime copy of each themed material and recolors those copies in place whenever an
 * ambiance is applied, so every renderer that shares them changes at once. A level start picks a
 * random ambiance from the AR list, then a forced skin list, then the random pool, in that order
 * of priority. A big-boss section switches to the boss variant of the last ambiance. Forced canon,
 * ball and target skins take precedence over an ambiance's own values and are applied again when
 * they are set. Applying an ambiance also removes the props under the spawn container and spawns
 * that ambiance's props.
 */
using System.Collections.Generic;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Pooling;
using Sirenix.OdinInspector;
using UnityEngine;

public class AmbianceController : UniqueInstance<AmbianceController>
{
    [SerializeField] private Light dirLight;    
    [SerializeField] private Material ballMatRef;
    [SerializeField] private Material extraBallMatRef;
    [SerializeField] private Material canonMatRef;
    [SerializeField] private Material targetMatRef;
    /// <summary>
    /// Number of target material copies, indexed by height through GetTargetMat and colored along a
    /// gradient by SetAmbiance.
    /// </summary>
    [SerializeField] private int targetsMatCount;
    /// <summary>
    /// With targetsMatMaxY, this is the height band that GetTargetMat spreads over the target
    /// material indices.
    /// </summary>
    [SerializeField] private float targetsMatMinY;
    [SerializeField] private float targetsMatMaxY;
    [SerializeField] private Material glassTargetMatRef;
    [SerializeField] private Material groundMatRef;
    [SerializeField] private Material wallMatRef;
    [SerializeField] private Material skyMatRef;
    [SerializeField] private Material horizonMatRef;
    [SerializeField] private Material specialMatRef;
    [SerializeField] private List<SpecialMatDef> specialsMatRef;
    [SerializeField] private AppController app;
    [Space]
    [SerializeField] private Transform spawnCont;

    /// <summary>
    /// Its ambiance list takes precedence over every other pool while IsAr is set.
    /// </summary>
    [SerializeField] private AmbianceSkinDef arSkin;

    public AmbianceDef forcedAmbiance;
    /// <summary>
    /// Set only through UpdateRandomAmbiancePool, which must run before a level starts with neither
    /// AR nor a forced skin, because UpdateAmbiance reads its Count.
    /// </summary>
    private List<AmbianceDef> randomAmbiancesPool;

    public Material BallMat { get; private set; }
    public Material ExtraBallMat { get; private set; }
    public Material CanonMat { get; private set; }
    public Material[] TargetsMat { get; private set; }
    public Material GlassTargetsMat { get; private set; }
    public Material GroundMat { get; private set; }
    public Material WallMat { get; private set; }
    public Material SkyMat { get; private set; }
    public Material HorizonMat { get; private set; }
    public Dictionary<string, Material> SpecialMats { get; private set; }
    /// <summary>
    /// Null until the first SetAmbiance; OnSectionStarted and ForceTargetSkin both read it.
    /// </summary>
    public AmbianceDef LastAmbiance { get; private set; }
    public CanonSkinDef ForcedCanonSkin { get; private set; }
    public AmbianceSkinDef ForcedAmbianceSkin { get; private set; }
    public ForcedBallSkin ForcedBallSkin { get; private set; }
    public ForcedTargetSkin ForcedTargetSkin { get; private set; }

    public bool IsAr { get; private set; }
    
    protected override void AwakeInstance()
    {
        ForcedCanonSkin = null;
        ForcedAmbianceSkin = null;
        ForcedBallSkin = null;
        ForcedTargetSkin = null;
        IsAr = false;
        
        // Each material is copied so that recoloring leaves the reference assets unchanged;
        // SetAmbiance later reads the reference textures to restore the defaults.
        BallMat = new Material(ballMatRef);
        ExtraBallMat = new Material(extraBallMatRef);
        CanonMat = new Material(canonMatRef);
        GlassTargetsMat = new Material(glassTargetMatRef);
        WallMat = new Material(wallMatRef);
        GenerateTargetMat();
        SkyMat = new Material(skyMatRef);
        // The skybox is given the copy, so SetColor calls on SkyMat show up in the sky.
        RenderSettings.skybox = SkyMat;
        GroundMat = new Material(groundMatRef);
        HorizonMat = new Material(horizonMatRef);
        
        // From here on, every level start rolls a new ambiance and every section start can switch
        // to a boss variant.
        app.coreGame.onLevelStarted.AddListener(OnLevelChanged);
        app.coreGame.onSectionStarted.AddListener(OnSectionStarted);
        
        SpecialMats = new Dictionary<string, Material>();
        foreach (var def in specialsMatRef)
        {
            var mat = new Material(def.materialRef);
            mat.name += "_" + def.id;
            // The indexer overwrites, so when two entries share an id, the later entry wins
            // instead of throwing.
            SpecialMats[def.id] = mat;
        }
    }

    private void Start()
    {

    }

    private void GenerateTargetMat()
    {
        TargetsMat = new Material[targetsMatCount];
        for (int i = 0; i < targetsMatCount; i++)
        {
            TargetsMat[i] = new Material(targetMatRef);
            TargetsMat[i].name += "_" + i;
        }
    }

    public Material GetSpecialMat(string id)
    {
        // Still null before AwakeInstance has run.
        if (SpecialMats == null)
            return null;
        if (!SpecialMats.ContainsKey(id))
            return null;
        return SpecialMats[id];
    }

    public Material GetTargetMat(float y)
    {
        // Example with min 0, max 10 and 5 materials: y = 7 gives r = 0.7 and index (int)(0.7 × 4)
        // = 2. Heights above the band clamp to the last index and heights below it clamp to 0.
        float r = Mathf.Clamp01((y - targetsMatMinY) / (targetsMatMaxY - targetsMatMinY));

        // Truncation means that only r = 1 reaches the last index.
        int index = (int)(r * (targetsMatCount - 1));
        return TargetsMat[index];
    }
    
    public void OnLevelChanged()
    {
        UpdateAmbiance(app.GetPlayerLevel());
    }

    public void OnSectionStarted()
    {
        if (app.coreGame.IsBigBoss())
        {
            // Relies on an ambiance already being applied by an earlier level start.
            var bossVariant = LastAmbiance.bossVariant;
            SetAmbiance(bossVariant);
        }
    }

    /// <summary>
    /// AR takes priority over a forced skin, and a forced skin takes priority over the random pool.
    /// </summary>
    private List<AmbianceDef> GetAmbiancesPool()
    {
        if (IsAr)
        {
            return arSkin.ambiancesList;
        }
        if (ForcedAmbianceSkin != null)
        {
            return ForcedAmbianceSkin.ambiancesList;
        }
        return randomAmbiancesPool;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so a pool of 3 yields index 0, 1
    /// or 2 with equal chance.
    /// </summary>
    public void UpdateAmbiance(int index)
    {
        var pool = GetAmbiancesPool();
        var random = Random.Range(0, pool.Count);
        var def = pool[random];
        SetAmbiance(def);
    }

    public void TryAmbiance(AmbianceDef ambianceDef)
    {
        // Passing null clears the field and leaves the current look as it is.
        forcedAmbiance = ambianceDef;
        if (forcedAmbiance != null)
            SetAmbiance(ambianceDef);
    }

    public void Update()
    {
        
    }

    /// <summary>
    /// Updates canon and balls, then targets, glass, environment, lighting and specials, then
    /// replaces the props, and records the definition last.
    /// </summary>
    private void SetAmbiance(AmbianceDef def)
    {
        // cano /balls
        if (ForcedCanonSkin != null)
        {
            // A forced canon skin takes precedence over the ambiance's default canon skin.
            ApplyCanonSkin(ForcedCanonSkin);
        }
        else
        {
            ApplyCanonSkin(def.defaultCanonSkin);
        }

        //targets
        for (int i = 0; i < targetsMatCount; i++)
        {
            // The gradient is sampled at i / count, so it never reaches 1; with 4 materials the
            // samples are 0, 0.25, 0.5 and 0.75.
            float l = (float)i / targetsMatCount;
            var gradient = this.ForcedTargetSkin != null ? this.ForcedTargetSkin.colorGradient : def.targetsColorGradient;
            TargetsMat[i].color = gradient.Evaluate(l);

            if (this.ForcedTargetSkin != null)
            {
                TargetsMat[i].mainTexture = this.ForcedTargetSkin.texture;
                TargetsMat[i].SetTexture("_EmissionMap", this.ForcedTargetSkin.emissionTexture);
            }
            else
            {
                // Restoring the reference textures undoes any textures left by an earlier forced
                // target skin.
                TargetsMat[i].mainTexture = targetMatRef.mainTexture;
                TargetsMat[i].SetTexture("_EmissionMap", targetMatRef.GetTexture("_EmissionMap"));
            }
        }

        //glass
        GlassTargetsMat.color = def.glassTargetsColor;

        // ground/mat/sky
        GroundMat.color = def.groundColor;
        WallMat.color = def.wallColor;
        HorizonMat.color = def.horizonColor;
        SkyMat.SetColor("_SkyColor1", def.skyColor1);
        SkyMat.SetColor("_SkyColor2", def.skyColor2);
        SkyMat.SetColor("_SkyColor3", def.skyColor3);

        //special
        dirLight.color = def.dirLightColor;
        RenderSettings.ambientLight = def.ambiantColor;

        foreach (var sc in def.specialColors)
        {
            // Returns null for any id that is not listed in specialsMatRef; such entries are
            // logged and skipped.
            var mat = GetSpecialMat(sc.id);
            if (mat != null)
            {
                mat.color = sc.color;
                // The check lets shaders without a _TintColor property still take the plain color.
                if (mat.HasProperty("_TintColor"))
                {
                    mat.SetColor("_TintColor", sc.color);
                }

                if (sc.texture != null)
                {
                    mat.mainTexture = sc.texture;
                }
                else
                {
                    // When the entry has no texture, the reference asset's texture is restored so
                    // that an earlier ambiance's texture does not remain.
                    var foundMaterial = specialsMatRef.Find(d => d.id == sc.id);
                    if (foundMaterial != null)
                    {
                        mat.mainTexture = foundMaterial.materialRef.mainTexture;
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("Ambiance {0} is trying to set undefined special material {1}. Please check ambiance or define it in AmbianceController ", def.name, sc.id);
            }
        }

        //props
        Cleanup();
        foreach (var prefab in def.prefabs)
        {
            var t = PoolsManager.InstantiatePrefab(prefab, spawnCont, Vector3.zero, default(Quaternion), false);
            t.gameObject.SetActive(true);
        }

        // A boss variant is also recorded here, so a later ForceTargetSkin applies the boss
        // variant again.
        LastAmbiance = def;
    }

    /// <summary>
    /// Canon texture and color always come from skinDef. Ball color and texture come from the
    /// forced ball skin when one is set, and the ball texture also serves as the emission map.
    /// </summary>
    private void ApplyCanonSkin(CanonSkinDef skinDef)
    {
        CanonMat.mainTexture = skinDef.canonTexture;
        CanonMat.color = skinDef.canonColor;
        BallMat.color = this.ForcedBallSkin != null ? this.ForcedBallSkin.ballsColor : skinDef.ballsColor;
        BallMat.mainTexture = this.ForcedBallSkin != null ? this.ForcedBallSkin.ballsTexture : skinDef.ballsTexture;
        BallMat.SetTexture("_EmissionMap", this.ForcedBallSkin != null ? this.ForcedBallSkin.ballsTexture : skinDef.ballsTexture);
    }

    /// <summary>
    /// The skin is stored so that later ambiances keep it instead of their default canon skin; only
    /// the canon and ball materials change now.
    /// </summary>
    public void ForceCanonSkin(CanonSkinDef skinDef)
    {
        ForcedCanonSkin = skinDef;
        ApplyCanonSkin(skinDef);
    }

    /// <summary>
    /// Rolls a new ambiance from the new list right away, unless AR mode takes precedence.
    /// </summary>
    public void ForceAmbiancesSkin(AmbianceSkinDef skinDef)
    {
        ForcedAmbianceSkin = skinDef;
        OnLevelChanged();
    }

    public void ForceBallSkin(ForcedBallSkin ballSkin)
    {
        this.ForcedBallSkin = ballSkin;
        // Reapplies only the forced canon skin; with none forced yet, the next canon skin applied
        // reads the ball skin.
        if (ForcedCanonSkin != null)
            ApplyCanonSkin(ForcedCanonSkin);
    }

    public void ForceTargetSkin(ForcedTargetSkin targetSkin)
    {
        // Applies the last ambiance again so the target materials pick up the new skin; an
        // ambiance must already have been applied.
        this.ForcedTargetSkin = targetSkin;
        SetAmbiance(LastAmbiance);
    }
    
    public void UpdateRandomAmbiancePool(List<AmbianceDef> ambiances)
    {
        // Only the reference is stored, and nothing is applied again; the new pool is used at the
        // next roll.
        randomAmbiancesPool = ambiances;
    }

    public void ForceRandomAmbiancePool()
    {
        // Clearing the forced skin and rolling again makes the random pool apply, unless AR is on.
        ForcedAmbianceSkin = null;
        OnLevelChanged();
    }

    public void SetAr(bool ar)
    {
        // Rolls again at once, so switching AR either way changes the ambiance immediately.
        IsAr = ar;
        OnLevelChanged();
    }
    
    public void Cleanup()
    {
        // Unity's Destroy is deferred to the end of the frame, so iterating the children while
        // destroying them does not skip any.
        foreach (Transform tr in spawnCont)
        {
            Destroy(tr.gameObject);
        }
    }

    /// <summary>
    /// Pairs a special-material id with the reference material that is copied for it.
    /// </summary>
    [System.Serializable]
    public class SpecialMatDef
    {
        public string id;
        public Material materialRef;
    }
}
