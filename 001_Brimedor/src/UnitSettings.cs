/*
 * Drives how a unit looks on screen from a UnitRule. Assigning UnitRule applies the rule's per-tag
 * materials and first texture offset to the listed renderers, then hands the rule's animations to
 * PausableAnimation. Other calls forward selection, hits, alpha, decolor, death, sounds and
 * animation playback to MaterialEffect, DeathAnimation, PausableAnimation, EntityShadow and the
 * Sound singleton. Put clears the rule and resets effects, layer and sort order so the object can
 * be reused. The Transform properties expose anchor points for health bars, damage numbers,
 * projectiles and icons.
 */
using System;
using System.Collections.Generic;
using Brimedor;
using TrollsModel.Rules;
using UnityEngine;

public class UnitSettings : BehaviourExt, IAlpha
{
    #region Fields

    [RequiredField, SerializeField]
    MaterialEffect materialEffect;

    [RequiredField, SerializeField]
    PausableAnimation pausableAnimation;
    [RequiredField, SerializeField]
    DeathAnimation deathAnimation;

    [SerializeField]
    List<Renderer> renderers;
    [SerializeField]
    EntityShadow shadow;

    [SerializeField]
    Transform healthbarPoint;
    [SerializeField]
    Transform damageNumberPoint;
    [SerializeField]
    Transform projectilePoint;
    [SerializeField]
    Transform overheadIconPoint;
    [SerializeField]
    Transform groundPoint;
    [SerializeField]
    Transform chestPoint;
    [SerializeField]
    Transform headPoint;
    [SerializeField]
    Transform backPoint;

    /// <summary>
    /// Per-renderer material instance whose texture offset and scale are changed. It is cleared by
    /// UpdateMaterials so the next SetUnitTexture takes a fresh instance of the newly assigned
    /// shared material.
    /// </summary>
    Material offsetMaterial;

    const string Helmet = "Helmet";
    const string Head = "Head";
    const string ShadowTag = "Shadow";
    const string Body = "Body";
    const string BodyBack = "BodyBack";
    const string BodyFront = "BodyFront";
    const string BodyLower = "BodyLower";
    const string BodyHigher = "BodyHigher";
    const string LeftHandFingers = "LeftHandFingers";
    const string Leftitem = "LeftItem";
    const string Rightitem = "RightItem";
    const string Rightitem2 = "RightItem2";
    const string Backitem = "BackItem";
    const string FrontItem = "FrontItem";

    [SerializeField]
    List<Visual> visuals;

    [NonSerialized]
    UnitRule unitRule;

    #endregion

    #region Properties

    /// <summary>
    /// Assigning the same rule again does nothing. Assigning null only clears the field; the visual
    /// reset lives in Put. For a non-null rule, materials are applied before animations.
    /// </summary>
    public UnitRule UnitRule {
        get { return unitRule; }
        set {
            if (value == UnitRule)
            {
                return;
            }

            unitRule = value;

            if (value != null)
            {
                UpdateMaterials(value);
                UpdateAnimations();
            }
        }
    }

    /// <summary>
    /// Returns without effect when either the PausableAnimation reference or the rule's animation
    /// set is missing.
    /// </summary>
    void UpdateAnimations()
    {
        var animations = unitRule.Animations;
        if (pausableAnimation == null || animations == null){
        	return;
        }

        PausableAnimation.UpdateAnimations(animations);
    }

    public MaterialEffect MaterialEffect
    {
        get { return materialEffect; }
        set { materialEffect = value; }
    }

    public PausableAnimation PausableAnimation
    {
        get { return pausableAnimation; }
        set { pausableAnimation = value; }
    }

    public void PlaySpawnAnimation()
    {
        PlayAnimation(pausableAnimation.SpawnClip);
    }
    
    public DeathAnimation DeathAnimation
    {
        get { return deathAnimation; }
        set { deathAnimation = value; }
    }

    public List<Renderer> Renderers
    {
        get { return renderers; }
        set { renderers = value; }
    }

    public EntityShadow Shadow
    {
        get { return shadow; }
        set { shadow = value; }
    }

    public Transform HealthbarPoint
    {
        get { return healthbarPoint; }
        set { healthbarPoint = value; }
    }

    public Transform DamageNumberPoint
    {
        get { return damageNumberPoint; }
        set { damageNumberPoint = value; }
    }

    public Transform ProjectilePoint
    {
        get { return projectilePoint; }
        set { projectilePoint = value; }
    }

    public Transform OverheadIconPoint
    {
        get { return overheadIconPoint; }
        set { overheadIconPoint = value; }
    }

    public Transform GroundPoint
    {
        get { return groundPoint; }
        set { groundPoint = value; }
    }

    public Transform ChestPoint
    {
        get { return chestPoint; }
        set { chestPoint = value; }
    }

    public Transform HeadPoint
    {
        get { return headPoint; }
        set { headPoint = value; }
    }

    public Transform BackPoint
    {
        get { return backPoint; }
        set { backPoint = value; }
    }

    /// <summary>
    /// Reading Renderer.material gives each renderer its own material instance, so this getter can
    /// create instances. Null renderers are logged and left out, so the result may be shorter than
    /// Renderers.
    /// </summary>
    public List<Material> Materials{
        get{
            var list = new List<Material>(Renderers.Count + 1);
            for (int i = 0; i < Renderers.Count; i++)
            {
                var rend = Renderers[i];
                if(rend == null){
                    Log.WarnNullRef("Renderer", "Renderers[" + i + "] on " + this, this);
                    continue;
                }

                list.Add(rend.material);
            }

            return list;
        }
    }

    public List<Visual> Visuals
    {
        get { return visuals; }
        set { visuals = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Setting UnitRule to null goes through the property, which leaves the current materials in
    /// place.
    /// </summary>
    public void Put()
    {
        UnitRule = null;

        if(MaterialEffect != null){
            MaterialEffect.ResetValues();
        }

        ResetLayer();
        ResetSortOrder();
    }

    /// <summary>
    /// Every renderer gets its shared material from the rule by tag, and only the first entry of
    /// rule.Textures is used for the offset.
    /// </summary>
    public void UpdateMaterials(UnitRule rule)
    {
        offsetMaterial = null;

        for (int i = 0; i < Renderers.Count; i++)
        {
            SetSharedMaterial(i, rule);
        }

        if (rule.Textures != null && rule.Textures.Count > 0)
        {
            SetUnitTexture(rule.Textures[0]);
        }
    }

    void SetSharedMaterial(int index, UnitRule rule)
    {
        var rend = Renderers[index];
        if (rend == null)
        {
            Log.ErrorNullRef("Unit", "Renderers[" + index + "] on " + this, this);
            return;
        }

        // The original hideFlags are saved, DontSave is applied while the material is assigned,
        // and then the saved flags are restored.
        var hideFlags = rend.hideFlags;
        rend.hideFlags = HideFlags.DontSave;

        var textureName = FindTextureName(rule, rend);
        var material = string.IsNullOrEmpty(textureName) ? null : MaterialCache.GetMaterial(rule, textureName);

        rend.sharedMaterial = material;
        // A renderer whose tag has no texture name in the rule ends up with a null material, an
        // inactive GameObject and a disabled renderer. Parts the rule does not list are therefore
        // hidden.
        rend.gameObject.SetActive(material != null);
        rend.enabled = material != null;

        rend.hideFlags = hideFlags;
    }

    /// <summary>
    /// The lookup key is the renderer's tag. A missing rule.Renderers map is logged and treated
    /// like an unlisted tag.
    /// </summary>
    string FindTextureName(UnitRule rule, Renderer rend)
    {
        if (rule.Renderers == null)
        {
            Log.ErrorNullRef("Unit", "Rule.Renderers for " + rule.Name, this);
            return null;
        }

        return rule.Renderers.TryGetValue(rend.tag);
    }

    Renderer FindRendererWithTag(string renderTag)
    {
        for (var i = 0; i < Renderers.Count; i++)
        {
            var rend = Renderers[i];
            if (rend.CompareTag(renderTag))
            {
                return rend;
            }
        }

        return null;
    }

    public void SetUnitTexture(UnitTexture texture)
    {
        if(texture == null){
            return;
        }

        // Only change values on the cloned OffsetMaterial
        if (offsetMaterial == null)
        {
            // Once found, this renderer's material instance is reused by later calls until
            // UpdateMaterials clears it, even if a later texture has a different Tag.
            var taggedRend = Renderers.FindFirstOrDefault(rend => rend.CompareTag(texture.Tag));
            if (taggedRend != null)
            {
                offsetMaterial = taggedRend.material;
            }
        }

        if (offsetMaterial != null)
        {
            // Offset and scale are in UV units. For example, XOffset 0.5, YOffset 0, XScale 0.5,
            // YScale 1 shows the right half of the texture across the mesh.
            offsetMaterial.mainTextureOffset = new Vector2(texture.XOffset, texture.YOffset);
            offsetMaterial.mainTextureScale = new Vector2(texture.XScale, texture.YScale);
        }
        else if (Renderers.Count > 0)
        {
            Log.WarnNullRef("Unit", UnitRule.Name + "s OffsetMaterial, which is tagged as " + texture.Tag + " in " + Renderers.Count + " Renderers", this);
        }
    }

    int cachedLayer;

    /// <summary>
    /// Applies cachedLayer to this object and its children; UpdateLayer does the same with a
    /// caller-chosen layer.
    /// </summary>
    public void ResetLayer()
    {
        GameObject.SetLayerRecursively(cachedLayer);
    }

    Dictionary<Renderer, SortingLayerOrder> cachedSortOrder;
    
    /// <summary>
    /// Does nothing until cachedSortOrder exists. Otherwise each stored renderer gets back its
    /// stored layer ID and order.
    /// </summary>
    public void ResetSortOrder()
    {
        if (cachedSortOrder == null)
        {
            return;
        }

        foreach (var pair in cachedSortOrder)
        {
            pair.Value.UpdateSortOrder(pair.Key);
        }
    }

    public void UpdateLayer(int layer)
    {
        GameObject.SetLayerRecursively(layer);
    }
    
    /// <summary>
    /// Orders increase by one per renderer in list order, so later renderers draw on top. For
    /// example, sort 10 with three renderers gives orders 10, 11 and 12.
    /// </summary>
    public void UpdateSortOrder(int sortingLayerID, int sort)
    {
        for (int i = 0; i < Renderers.Count; i++)
        {
            var rend = Renderers[i];
            rend.sortingLayerID = sortingLayerID;
            rend.sortingOrder = sort++;
        }
    }

    public void Select(bool selected)
    {
        if(MaterialEffect != null){
            MaterialEffect.OnSelected(selected);
        }
    }

    public void OnHit(HitArgs hitArgs)
    {
        if(MaterialEffect != null){
            MaterialEffect.OnHit(hitArgs);
        }
    }

    public void Die(DeathArgs deathArgs)
    {
        // The unit is detached to the scene root before the death animation starts.
        Transform.parent = null;
        if (DeathAnimation != null)
        {
            DeathAnimation.OnDie(deathArgs);
        }
        else
        {
            Log.ErrorNullRef("Unit", UnitRule.Name + ": No DeathAnimation.", this);
        }
    }

    /// <summary>
    /// Each link (rule, Sounds, Spawn name) is checked, and nothing plays when any of them is
    /// missing or empty.
    /// </summary>
    public void PlaySpawnSound()
    {
        if(UnitRule == null){
            return;
        }

        var sounds = UnitRule.Sounds;
        if(sounds == null){
            return;
        }

        var sound = sounds.Spawn;
        if(string.IsNullOrEmpty(sound)){
            return;
        }

        Sound.Instance.Play(sound);
    }

    public void PlayDeathSound()
    {
        if(UnitRule != null && !string.IsNullOrEmpty(UnitRule.Sounds.Death)){
            Sound.Instance.Play(UnitRule.Sounds.Death);
        }
    }

    public void PlayCelebrateSound()
    {
        if(UnitRule != null && !string.IsNullOrEmpty(UnitRule.Sounds.Celebrate)){
            Sound.Instance.Play(UnitRule.Sounds.Celebrate);
        }
    }

    public void PlaySelectSound()
    {
        if(UnitRule != null && !string.IsNullOrEmpty(UnitRule.Sounds.Select)){
            Sound.Instance.Play(UnitRule.Sounds.Select);
        }
    }

    public void PlayIdleAnimation(float normalizedTime = 0)
    {
        var clip = PausableAnimation.Idle;
        PausableAnimation.Play(clip, forever: true, normalizedTime: normalizedTime);
    }

    public void PlayForever(AnimationClip clip)
    {
        PausableAnimation.Play(clip, forever:true);
    }

    public PausableAnimation.Action Step(AnimationClip clip)
    {
        return PausableAnimation.Step(clip);
    }

    public void PauseAnimation()
    {
        PausableAnimation.Pause();
    }

    public void PlayAnimation(string clip, float normalizedTime = 0)
    {
        PausableAnimation.Play(clip, normalizedTime: normalizedTime);
    }

    public void PlayAnimation(AnimationClip clip, float normalizedTime = 0)
    {
        PausableAnimation.Play(clip, normalizedTime: normalizedTime);
    }

    public bool IsAnimationPlaying(AnimationClip clip)
    {
        return PausableAnimation.IsPlaying(clip);
    }

    /// <summary>
    /// A negative idleTime is ignored. normalizedTime counts clip lengths, so 0.5 puts the idle
    /// loop halfway through its clip.
    /// </summary>
    public void SetIdleTime(float idleTime)
    {
        if (idleTime >= 0)
        {
            var action = PausableAnimation.FindAction(pausableAnimation.Idle);
            action.State.normalizedTime = idleTime;
        }
    }

    public float GetIdleTime()
    {
        var action = PausableAnimation.FindAction(pausableAnimation.Idle);
        return action.State.normalizedTime;
    }

    public void SetDeColor(float amount)
    {
        if (MaterialEffect != null)
        {
            MaterialEffect.SetDecolor(amount);
        }
    }

    /// <summary>
    /// The animation starts before the celebrate sound is requested.
    /// </summary>
    public void Celebrate(float normalizedTime)
    {
        PlayAnimation(PausableAnimation.CelebrateClip, normalizedTime);

        PlayCelebrateSound();
    }

    public void UpdateShadowPosition(Vector2 groundPosition)
    {
        Shadow.UpdatePosition(groundPosition);
    }

    /// <summary>
    /// Changes only the material effect; the Alpha setter also fades the shadow.
    /// </summary>
    public void  SetAlpha(float alpha)
    {
        if (MaterialEffect != null)
        {
            MaterialEffect.SetAlpha(alpha);
        }
    }

    public void UpdateShadowSortOrder(int sortingLayerID, int sortOrder)
    {
        Shadow.UpdateSortOrder(sortingLayerID, sortOrder);
    }

    /// <summary>
    /// The getter reads MaterialEffect without a null check. The setter tolerates a missing
    /// MaterialEffect but always writes Shadow.Alpha.
    /// </summary>
    public float Alpha {
        get { return MaterialEffect.Alpha; }
        set {
            UpdateAlpha(value);
        }
    }

    /// <summary>
    /// Write-only; the value is forwarded only when PausableAnimation is set.
    /// </summary>
    public bool Preview {
        set {
            if (PausableAnimation != null)
            {
                PausableAnimation.Preview = value;
            }
        }
    }

    void UpdateAlpha(float value)
    {
        if (MaterialEffect != null)
        {
            MaterialEffect.Alpha = value;
        }
        Shadow.Alpha = value;
    }

    public PausableAnimation.Action PlayPreviewAnimation(int index = 0, float speed = 1, bool forever = false, float normalizedTime = 0)
    {
        return PausableAnimation.PlayPreviewAnimation(index, speed, forever, normalizedTime);
    }

    #endregion
    
    /// <summary>
    /// Stores a renderer's sorting layer and order. UpdateSortOrder writes back SortingLayerID and
    /// SortOrder; SortingLayerName is stored but not applied.
    /// </summary>
    class SortingLayerOrder{
        public string SortingLayerName{ get; set; }
        public int SortingLayerID{ get; set; }
        public int SortOrder{ get; set; }

        public void UpdateSortOrder(Renderer key){
            key.sortingLayerID = SortingLayerID;
            key.sortingOrder = SortOrder;
        }
    }
}
