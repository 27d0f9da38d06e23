/*
 * Loads one protobuf-serialized rule set of type TRule, looking first in the "rules" asset bundle
 * and then under Resources/Rules. Load deserializes the asset into a fresh TRule, runs that rule
 * set's own PostProcessRules, and then raises OnRuleChanged with the resource name. OnRuleChanged
 * is raised whether or not post-processing succeeded. If no non-empty asset is found, an error is
 * logged, Rules becomes null, and neither post-processing nor the callback runs.
 */
using System;
using System.IO;
using System.Linq;
using Brimedor;
using Brimedor.Storage;
using TrollsModel.Rules;
using ProtoBuf;
using UnityEngine;
// ReSharper disable CheckNamespace
// ReSharper disable MemberCanBePrivate.Global

public class RuleLoader<TRule> where TRule : class, IRule, new()
{
    private readonly string resourceName;
    private TRule rules;
    private IDataSerializer serialiser;
    /// <summary>
    /// Called with the resource name after each import that produced a rule set.
    /// </summary>
    public Action<string> OnRuleChanged;

    public RuleLoader(string resourceName)
    {
        this.resourceName = resourceName;
    }

    public TRule Rules
    {
        get { return rules; }
        set
        {
            // A null value is still stored after the error is logged, so readers of Rules must
            // handle null.
            if (value == null)
            {
                Log.Error("Rules", ErrorCode.MissingData, "Rules were set to null! Invalid data from load?");
            }

            rules = value;
        }
    }

    public void Initialize()
    {
        // Example: "UnitRules" gives a RuleName of "Unit".
        RuleName = resourceName.Replace("Rules", string.Empty);
        serialiser = DataSerializationManager.Instance.GetSerializer(StorageFormat.Proto);
    }

    private string RuleName { get; set; }

    public void Load()
    {
        LoadGameRules();
    }

    /// <summary>
    /// Loads the rules for the game
    /// </summary>
    private void LoadGameRules()
    {
        Rules = ImportRuleFile(resourceName);

        if(Rules == null)
            return;

        PostProcessRules();

        if(OnRuleChanged != null)
            OnRuleChanged(resourceName);
    }

    /// <summary>
    /// Called when a rule is loaded/changed. Can be used to cross-reference/process the rules after load
    /// Returns whether the processing succeeded
    /// </summary>
    private bool PostProcessRules()
    {
        // Exceptions are logged and swallowed, and the deserialized rules stay in place. The
        // result tells the caller whether processing succeeded.
        try
        {
            Rules.PostProcessRules();
        }
        catch(ArgumentException e)
        {
            Log.Error("Game", ErrorCode.InvalidData, "Post processing rules failed. Most likely UpgradeId is missing. " + e.Message + "\n\n" + e.StackTrace);
            return false;
        }
        catch(Exception e)
        {
            Log.Error("Game", ErrorCode.InvalidData, "Post processing rules failed: " + e.Message + "\n\n" + e.StackTrace);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null when no bundles are loaded, the name is empty, there is no "rules" bundle, or
    /// loading throws. In each of these cases ImportRuleFile falls back to Resources.
    /// </summary>
    private static TextAsset GetRuleFromBundle(string ruleName)
    {
        if(!Loading.AssetBundles.Any())
            return null;

        try
        {
            if(string.IsNullOrEmpty(ruleName))
                return null;

            var bundle = Loading.AssetBundles.TryGetValue("rules");
            if(bundle == null)
                return null;

            return bundle.LoadAsset<TextAsset>(ruleName);
        }
        catch(Exception e)
        {
            Log.Error("AssetBundle", ErrorCode.IO, "Unable to load rule " + ruleName + " from asset bundle: " + e);
            return null;
        }
    }

    /// <summary>
    /// Imports the rule asset from the asset bundle or the resources. If one doesnt exist then null
    /// </summary>
    private TRule ImportRuleFile(string ruleName)
    {
        var textAsset = GetRuleFromBundle(ruleName);
        if(textAsset == null)
        {
            var location = "Rules/" + ruleName;
            textAsset = Resources.Load(location, typeof(TextAsset)) as TextAsset;
        }

        // An asset with no bytes is treated the same as a missing one.
        if(textAsset == null || textAsset.bytes == null || textAsset.bytes.Length == 0)
        {
            Log.Error("Rules", ErrorCode.MissingAsset, "Unable to find rule asset for '" + ruleName + "'");
            return null;
        }

        var stream = new MemoryStream(textAsset.bytes);
        TRule newRule = new TRule();
        try
        {
            // Deserializes into the fresh instance. A MissingFieldException is ignored, and the
            // instance is returned as filled so far.
            Protobufs.Serializer.Deserialize(stream, newRule, typeof(TRule));
        }
        catch(MissingFieldException)
        {
        }

        stream.Close();
        // The TextAsset is unloaded after deserialization, because its bytes are no longer needed.
        Resources.UnloadAsset(textAsset);
        return newRule;
    }

    private string FileName { get; set; }
    private bool IgnoreNextRuleChange { get; set; }
}
