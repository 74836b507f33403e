/*
 * Asset holding the emoji list and the like/dislike entries, which answers lookups through
 * IEmojiManager; it counts as initialized once Init has been given a non-null services container.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Game;
[Serializable]
[CreateAssetMenu(menuName = "EmojiDatabase", fileName = "EmojiDatabase Data")]
public class EmojiDatabase : ScriptableObject, IEmojiManager
{
    public List<EmojiItem> emojis;
    public EmojiItem LikeId;
    public EmojiItem DisLikeId;

    private IServices _services;

    void IEmojiManager.Init(IServices services)
    {
        _services = services;
    }

    bool IEmojiManager.IsInitialized => _services != null;

    /// <summary>
    /// False when LikeId is unassigned, so then no id counts as a like.
    /// </summary>
    bool IEmojiManager.IsLike(int id) => LikeId != null && LikeId.Id == id;

    int IEmojiManager.AllCount() => emojis.Count;
  
    public EmojiItem GetEmoji(int id)
    {
        // Returns the first emoji with this id; First throws InvalidOperationException when none
        // matches.
        return emojis.Where(o => o.Id == id).First();
    }
    /// <summary>
    /// For each emoji, takes the last '/'-separated part of its Image path, builds an id,
    /// image-formula, name and file row, and creates an "Emoji" object through CloudConnectorCore,
    /// waiting 2 seconds between rows.
    /// </summary>
    IEnumerator ProcessUpload()
    {
        foreach (var item in emojis)
        {

            string[] urlData2 = item.Image.Split('/');
  
            var fileName = urlData2[urlData2.Length - 1] + ".png";

            string url = string.Format("=image(\"https://assets.example/art/elements/images_items_id/Emoji/{0}.png\")", urlData2[urlData2.Length - 1]);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("id", item.Id.ToString());
            data.Add("image", url);
            data.Add("name", item.Name);
            data.Add("file", fileName);
            CloudConnectorCore.CreateObject(data, "Emoji", false);
            yield return new WaitForSeconds(2);
        }

    }

 

}
