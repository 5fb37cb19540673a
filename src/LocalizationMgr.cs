using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mono.Xml;

using UnityEngine;

//
// The LocalizationMgr is a MonoBehaviour that drives localization
// of all string variables within the game. Server-controlled content
// (such as track names) is pulled from a localization file.
//

[RequireComponent(typeof(LCGame))]
public class LocalizationMgr : MonoBehaviour
{
  public String localizationFileName = "strings.xml";

  private static LocalizationMgr cInst;
 
  [NonSerialized]
  public bool isPending = false;

  public static LocalizationMgr Inst { get { return cInst; } }
  public String this[String id]
  {
    get
    {
      // A missing key gives null, so callers need a fallback. Reading before Start has run throws,
      // because the dictionary does not exist yet.
      if (mLocalizationData.ContainsKey(id))
        return mLocalizationData[id];
      return null;
    }
  }

  private Dictionary<String, String> mLocalizationData;

  public bool HasEntry(string id) 
  {
	  return mLocalizationData.ContainsKey(id);
  }
  
  // establishes a text entry unless one already exists
  public void SetDefault(string key, string value)
  {
    // SetDefault never replaces text that was loaded from the server, while AddEntry always
    // overwrites.
    if (!mLocalizationData.ContainsKey(key))
      mLocalizationData.Add(key, value);
  }
  
  public void AddEntry(string key, string val) 
  {
    mLocalizationData[key] = val;
  }
  
  public void RemoveEntry(string key) {
    mLocalizationData.Remove(key);
  }
  
  private class CyteraLocalizationHandler : SmallXmlParser.IContentHandler
  {
    private Dictionary<String, String> mDict;
    private String mKey;
    
    public CyteraLocalizationHandler(Dictionary<String, String> dict)
    {
      mDict = dict;
      mKey = String.Empty;
    }
    
    public void  OnStartParsing(SmallXmlParser parser) { }
    public void  OnEndParsing(SmallXmlParser parser) { }
    /// <summary>
    /// Only the name of the innermost open element is kept, so text belongs to the element that
    /// directly contains it.
    /// </summary>
    public void  OnStartElement(String name, SmallXmlParser.IAttrList attrs) { mKey = name; }
    public void  OnEndElement(String name) { mKey = String.Empty; }
    public void  OnChars(String s)
    {
      // Text directly inside the "strings" root is ignored, and so is text outside any element.
      if (mKey.Length > 0 && mKey != "strings")
      {
        // If a key appears more than once, the first value is kept.
        if (mDict.ContainsKey(mKey))
          Debug.LogWarning("Duplicate Text Key Warning: " + mKey);
        else
          mDict.Add(mKey, s);
      }
    }
    public void OnIgnorableWhitespace(String s) { }
    public void OnProcessingInstruction(String name, String text) { }
  }

  private void OnEnable()
  {
    cInst = this;
  }

  IEnumerator Start()
  {
    // don't destroy so that we can reload data if we're in debug mode and jumping between levels
    DontDestroyOnLoad(this);

    mLocalizationData = new Dictionary<String, String>();

    if (Application.isEditor)
    {
      foreach (PublishData.LocalizedText text in ResourceMgr.Inst.publishData.localizedText)
        mLocalizationData[text.id] = text.defaultText;
    }
    else
    {
      isPending = true;

      // Waiting one frame lets other components finish starting before the download begins.
      yield return null;

      var www = new WWW(PathUtil.ToURL(localizationFileName));
      yield return www;

      // If the download fails, the dictionary stays empty apart from any SetDefault entries.
      if (www.error != null)
      {
        Debug.LogWarning("Localization: " + www.error);
        isPending = false;
        yield break;
      }

      SmallXmlParser parser = new SmallXmlParser();
      parser.Parse(new StringReader(www.text), new CyteraLocalizationHandler(mLocalizationData));

      isPending = false;
    }
  }
}
