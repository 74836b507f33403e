/*
 * Keeps a runtime copy of the shares database and runs it differently on server and client. On the
 * server, Init loads a JSON file from streaming assets, then polls its write time every 30 seconds
 * and pushes the parsed data through IServerTransmitter whenever the file is newer than the time
 * saved in PlayerPrefs. On a client, UpdateDatabaseClient replaces the data, registers each
 * offer's product with the purchaser and reapplies the ids hidden under the "SHARES" PlayerPrefs
 * key. It then restarts a loop that periodically shows a random special offer once its image
 * downloads. Init must run first, since it clones the database and picks the mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using Mobcast.Coffee.AssetSystem;
using I2.Loc;
using TMPro;
using EVLAVIK;

namespace Game
{
    /// <summary>
    /// A MonoBehaviour so it can run coroutines. ISharesManager members are implemented explicitly
    /// and are reached only through the interface; GetHideShares is the one public exception.
    /// </summary>
    public class SharesManager : MonoBehaviour, ISharesManager
    {
        /// <summary>
        /// Assigned in the inspector and replaced in Init by a clone, so runtime removals change
        /// the copy and not the asset.
        /// </summary>
        public SharesItems database;
        /// <summary>
        /// Selects the mode in Init. True takes the file-watching server path; false takes the
        /// client path, which looks up a PurchaserIAP in the scene.
        /// </summary>
        public bool isServer;
        private IServices _services;
        private bool _firsSend;
        /// <summary>
        /// Set only on the client path. CheckShowSpecail and UpdateDatabaseClient dereference it,
        /// so they rely on Init having run with isServer false.
        /// </summary>
        private IPurchaserIAP _purchaser;

        private string _urlSharesDatabase = "https://cdn.example/SharesDatabase.json";
        private string jsonData;
        private byte[] databaseData;

        /// <summary>
        /// Holds items taken out of Items or SpecialItems by hiding or use. UpdateDatabaseClient
        /// clears it at the start of each run.
        /// </summary>
        private List<SharesItem> _useItems = new List<SharesItem>();

        /// <summary>
        /// Handle of the running CheckShowSpecail loop, kept so that new data can stop the old loop
        /// before starting another.
        /// </summary>
        private Coroutine coroutine;
        void ISharesManager.Init(IServices services)
        {
            // Instantiate on a ScriptableObject returns a new instance, so later list edits leave
            // the inspector asset untouched.
            database = Instantiate(database);

            _services = services;

            if (isServer)
            {
                // A forced load, so the server sends data at start even when the file time matches
                // the saved one. LoadFile then runs its own first check at once, which usually
                // finds nothing newer.
                CheckFile(true);

                StartCoroutine(LoadFile());
            }
            else
                _purchaser = FindObjectOfType<PurchaserIAP>();
        }

        string ISharesManager.GetJsonData()
        {
            return jsonData;
        }

        /// <summary>
        /// Walks Items then SpecialItems as one sequence and returns the position of the first item
        /// not marked Use that grants like coins, or -1 if there is none. The counter also advances
        /// for skipped items, so the index spans both lists: with three Items and a match at
        /// SpecialItems[1], the result is 4.
        /// </summary>
        int ISharesManager.GetItemLikes()
        {
            var items = database.Items.Concat(database.SpecialItems);

            var i = 0;
            bool has = false;
            foreach (var item in items)
            {
                if (!item.Use)
                {
                    if (item.Coins.Exists(s => s.coins != null && s.coins.CurrencyType == CurrencyTypes.Like))
                    {
                        has = true;
                        break;
                    }
                }
                i++;
            }

            if (!has)
                return -1;


            return i;
        }

        SharesDatabaseData ISharesManager.GetDataDatabase()
        {
            return database.sharesDatabaseData;
        }

        /// <summary>
        /// Affects only special items. The item moves to _useItems but its Use flag is left
        /// unchanged, and an item not in SpecialItems is ignored.
        /// </summary>
        void ISharesManager.UseSpecial(SharesItem item)
        {
            if (database.SpecialItems.Contains(item))
            {
                database.SpecialItems.Remove(item);
                _useItems.Add(item);
            }
        }
        /// <summary>
        /// A loop with no exit. Only StopCoroutine in UpdateDatabaseClient, or the component's
        /// GameObject being destroyed or deactivated, stops it.
        /// </summary>
        private IEnumerator CheckShowSpecail()
        {
            // The wait is built once, so the interval stays at the value present when the loop
            // starts. UpdateDatabaseClient loads the data before restarting the loop, so the new
            // interval applies.
            WaitForSeconds delay = new WaitForSeconds(database.timeSecondShowSpecial);
            while (true)
            {
                yield return delay;
                if (database.SpecialItems.Count > 0)
                {
                    // The integer Range excludes its upper bound: with 4 special items, r is 0 to
                    // 3. Each round picks independently, so the same offer can repeat.
                    var r = UnityEngine.Random.Range(0, database.SpecialItems.Count);
                    var itemSpecial = database.SpecialItems[r];
                    // An offer without an image URL is skipped for this round, and nothing is
                    // shown until a later pick.
                    if (itemSpecial.UrlImage != "")
                    {
                        StartCoroutine( DownloadImageCoroutine(itemSpecial.UrlImage, (callBackTexture) =>
                        {
                            // The download calls back only on success, so a failed request just
                            // shows nothing this round.
                            if (callBackTexture != null)
                            {
                                // Logs a screen event with the product name and item id before the
                                // view is filled.
                                _services.GetService<IGameAnalytics>().Screen("special_offer", new Dictionary<string, object>() { { "id_iap", itemSpecial.ProductData.Name }, { "id_game_item", itemSpecial.Id } });

                                // The shared model instance is overwritten field by field. A fresh
                                // Items list keeps slots from a previous offer from carrying over.
                                var specilaShareModel = Singleton<ModelManager>.Instance.GetModel<SpecialSharesBoxModel>();

                                specilaShareModel.UrlImage = itemSpecial.UrlImage;
                                specilaShareModel.sharesItem = itemSpecial;
                                specilaShareModel.Name = itemSpecial.GetName(LocalizationManager.CurrentLanguageCode);
                                specilaShareModel.Info = itemSpecial.GetInfo(LocalizationManager.CurrentLanguageCode);
                                specilaShareModel.Items = new ListModel();

                                Debug.Log(itemSpecial.ProductData.Name);

                                // The label starts with the localized buy text and gets one price
                                // fragment per PurchasePrice entry.
                                var buttonBuy = LocalizationManager.GetTranslation("ShopShares/Button_Buy");

                                var index = 0;
                                foreach (var price in itemSpecial.PurchasePrice)
                                {
                                    // With a product name, the price text comes from the
                                    // purchaser's localized store string and appears only when the
                                    // purchaser knows the product. Without one, the in-game amount
                                    // is shown with the currency's sprite tag. In both cases the
                                    // color comes from the currency.
                                    if (itemSpecial.ProductData.Name != "")
                                    {
                                        if (_purchaser.HasItem(itemSpecial.ProductData.Name))
                                        {
                                            var value = _purchaser.GetProductsWithID(itemSpecial.ProductData.Name);
                                            buttonBuy += $"<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{UtilityUI.ColorToHex(price.Currency.TextColor)}>{value.metadata.localizedPriceString}</color></font>";
                                        }
                                    }
                                    else
                                        buttonBuy += $"<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{UtilityUI.ColorToHex(price.Currency.TextColor)}>{price.Amount}</color><sprite=\"{price.Currency.TextTagName}\" index=0></font>";

                                    // The comma depends only on position: two prices give "A,B",
                                    // and the last price gets no comma.
                                    index++;
                                    if (index != itemSpecial.PurchasePrice.Count)
                                        buttonBuy += ",";
                                }

                                specilaShareModel.ButtonBuyLabel = buttonBuy;


                                // Adds one slot per skin entry, even when body, head and legs are
                                // all null. Each part that is present sets its icon and its flag.
                                foreach (var skin in itemSpecial.Skins)
                                {
                                    var model = new SharesItemModel(_services);
                                    if (skin.body != null)
                                    {
                                        model.BodyIcon = skin.body.Image;
                                        // Zero means no speed text. Positive values get an
                                        // explicit plus because the number formats without one,
                                        // while negatives carry their own minus: 0.2 gives "+0.2"
                                        // after the speed-up sprite, and -0.1 gives "-0.1" after
                                        // the speed-down sprite.
                                        if (skin.body.SpeedMultiplier != 0)
                                        {
                                            model.TitleSpeedBody = true;
                                            if (skin.body.SpeedMultiplier > 0)
                                                model.BodySpeed = $"<sprite=\"IcoSpeedUp\" index=0>+{skin.body.SpeedMultiplier}";
                                            else
                                                model.BodySpeed = $"<sprite=\"IcoSpeedDown\" index=0>{skin.body.SpeedMultiplier}";
                                        }
                                        model.IsBody = true;
                                    }
                                    if (skin.head != null)
                                    {
                                        model.HeadIcon = skin.head.Image;
                                        if (skin.head.SpeedMultiplier != 0)
                                        {
                                            model.TitleSpeedHead = true;
                                            if (skin.head.SpeedMultiplier > 0)
                                                model.HeadSpeed = $"<sprite=\"IcoSpeedUp\" index=0>+{skin.head.SpeedMultiplier}";
                                            else
                                                model.HeadSpeed = $"<sprite=\"IcoSpeedDown\" index=0>{skin.head.SpeedMultiplier}";
                                        }
                                        model.IsHead = true;
                                    }
                                    if (skin.legs != null)
                                    {
                                        model.LegsIcon = skin.legs.Image;
                                        if (skin.legs.SpeedMultiplier != 0)
                                        {
                                            model.TitleSpeedLegs = true;
                                            if (skin.legs.SpeedMultiplier > 0)
                                                model.LegsSpeed = $"<sprite=\"IcoSpeedUp\" index=0>+{skin.legs.SpeedMultiplier}";
                                            else
                                                model.LegsSpeed = $"<sprite=\"IcoSpeedDown\" index=0>{skin.legs.SpeedMultiplier}";
                                        }
                                        model.IsLegs = true;
                                    }
                                    specilaShareModel.Items.Add(model);
                                }

                                // Unlike skins, vehicle, emoji and coin entries add a slot only
                                // when their asset reference is set.
                                foreach (var vehicle in itemSpecial.Vehicles)
                                {
                                    var model = new SharesItemModel(_services);
                                    if (vehicle.vehicle != null)
                                    {
                                        model.VehicleIcon = vehicle.vehicle.Image;
                                        if (vehicle.vehicle.SpeedMultiplier != 0)
                                        {
                                            model.TitleSpeedVechicle = true;
                                            if (vehicle.vehicle.SpeedMultiplier > 0)
                                                model.VehicleSpeed = $"<sprite=\"IcoSpeedUp\" index=0>+{vehicle.vehicle.SpeedMultiplier}";
                                            else
                                                model.VehicleSpeed = $"<sprite=\"IcoSpeedDown\" index=0>{vehicle.vehicle.SpeedMultiplier}";
                                        }
                                        model.IsVechicle = true;

                                        specilaShareModel.Items.Add(model);
                                    }
                                }


                                foreach (var emoji in itemSpecial.Emojis)
                                {
                                    var model = new SharesItemModel(_services);
                                    if (emoji.emoji != null)
                                    {
                                        model.emojiItem = emoji.emoji;
                                        model.EmojiIcon = emoji.emoji.Image;
                                        model.EmojiCount = emoji.count.ToString();

                                        // An emoji whose default count is zero gets the special
                                        // slot background. Any other value, including EmojiItem's
                                        // uint.MaxValue default, gets the usual one.
                                        if(emoji.emoji.CountDefault == 0)
                                            model.ImageBgItem = "Textures/UI/inventar_slot_special";
                                        else
                                            model.ImageBgItem = "Textures/UI/inventar_slot_usual";

                                        model.IsEmoji = true;

                                        specilaShareModel.Items.Add(model);
                                    }
                                }


                                foreach (var coin in itemSpecial.Coins)
                                {
                                    var model = new SharesItemModel(_services);
                                    if (coin.coins != null)
                                    {
                                        model.CoinIcon = coin.coins.Image;
                                        model.CoinCount = coin.count.ToString();

                                        model.IsCoins = true;

                                        specilaShareModel.Items.Add(model);
                                    }
                                }

                                specilaShareModel.ShowHide = true;

                                // Turns off the coins panel sorting override on the hall model
                                // before the offer view opens.
                                if (Singleton<ModelManager>.Instance.GetModel<HallModel>().OverrideSortingPanelCoins)
                                {
                                    Singleton<ModelManager>.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = false;
                                }

                                // Shown only after the model is fully filled, so the view reads
                                // complete data.
                                Singleton<ViewManager>.Instance.ShowView<SpecialSharesBoxModel>();

                                Debug.Log("SHOW SPECIAL");
                            }
                        }));
                    }
                }
            }

        }

        /// <summary>
        /// Requests the URL through CacheableDownloadHandlerTexture with a preallocated 256 * 1024
        /// byte buffer and passes the resulting texture to callBack. On a network or HTTP error the
        /// callback is never called, so callers get no failure signal.
        /// </summary>
        private IEnumerator DownloadImageCoroutine(string url, Action<object> callBack = null)
        {
            var wr = UnityWebRequest.Get(url);
            wr.SetCacheable(new CacheableDownloadHandlerTexture(wr, new byte[256 * 1024]));

            yield return wr.SendWebRequest();

            if (!wr.isNetworkError && !wr.isHttpError)
            {
                var texture = (wr.downloadHandler as CacheableDownloadHandlerTexture).texture;

                callBack?.Invoke(texture);
            }
            
        }

        /// <summary>
        /// The server poll runs CheckFile once at once and then every 30 seconds, reusing one wait
        /// object between rounds.
        /// </summary>
        private IEnumerator LoadFile()
        {
            WaitForSeconds delay = new WaitForSeconds(30);
            while (true)
            {
                CheckFile();

                yield return delay;
            }
        }

        /// <summary>
        /// Compares the file's last write time, in whole Unix seconds, with the value stored in
        /// PlayerPrefs. A missing key, a newer file or a true argument forces a reload. Example:
        /// with 1000 stored, a file time of 1005 reloads and stores 1005, while a file time of 1000
        /// does nothing.
        /// </summary>
        private void CheckFile(bool value = false)
        {
            var needLoadFile = value;

            string path = System.IO.Path.Combine(Application.streamingAssetsPath, "SharesDatabase.json");

            long modified = new DateTimeOffset(File.GetLastWriteTime(path)).ToUnixTimeSeconds();

            if (PlayerPrefs.HasKey("LAST_MODIFIED_SHARES_FILE"))
            {
                // long.Parse throws if the stored string is not a number; within this code only
                // CheckFile writes this key.
                var lastModifiedServer = long.Parse(PlayerPrefs.GetString("LAST_MODIFIED_SHARES_FILE"));
                if (modified > lastModifiedServer)
                {
                    needLoadFile = true;
                }
            }
            else
            {
                needLoadFile = true;
            }

            if(needLoadFile)
            {
                // The time is saved before reading, so later polls compare against this write
                // time.
                PlayerPrefs.SetString("LAST_MODIFIED_SHARES_FILE", $"{modified}");

                string dataAsJson = File.ReadAllText(path);
                database.LoadDataServer(dataAsJson);
                // Each reload is pushed through the server transmitter at once, so sends happen
                // only at start or when the file changes.
                _services.GetService<IServerTransmitter>().SendDataShares(-1, database.sharesDatabaseData);
            }
        }
        void ISharesManager.UpdateDatabaseClient(SharesDatabaseData data)
        {
            Debug.Log("UpdateDatabaseClient " + data.TimeSecondShowSpecial);

            // Cleared first because LoadDataClient restores the full item lists; the hidden ids
            // are removed again below.
            _useItems.Clear();

            database.LoadDataClient(data);

            // Stops any earlier loop so only one CheckShowSpecail runs per manager. Restarting
            // after the load makes the loop use the new interval.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            coroutine = StartCoroutine(CheckShowSpecail());

            var itemsToCheck = database.Items.Concat(database.SpecialItems);

            // Registers each offer, including ones hidden below, with the purchaser if its product
            // name is not yet known, so later price lookups by name can succeed.
            foreach (var item in itemsToCheck)
            {
                if (!_purchaser.HasItem(item.ProductData.Name))
                    _purchaser.AddProduct(item.ProductData);
            }

            // Applies the saved hides to both lists: a matching item is flagged Use, removed and
            // kept in _useItems. An id found in both lists hides both entries.
            var hideShares = GetHideShares(); 
            foreach (var hide in hideShares)
            {
                var result = database.GetSharesItem(hide);
                if (result != null)
                {
                    result.Use = true;
                    database.Items.Remove(result);
                    _useItems.Add(result);
                }

                var result2 = database.GetSharesSpecialItem(hide);
                if (result2 != null)
                {
                    result2.Use = true;
                    database.SpecialItems.Remove(result2);
                    _useItems.Add(result2);
                }
            }
        }

        SharesItems ISharesManager.GetDatabase()
        {
            return database;
        }

        SharesItem ISharesManager.GetSharesItem(int id)
        {
            return database.GetSharesItem(id);
        }

        SharesItem ISharesManager.GetSpecialSharesItem(int id)
        {
            return database.GetSharesSpecialItem(id);
        }

        /// <summary>
        /// Removes only from Items, not SpecialItems, and leaves Use unchanged. It then rewrites
        /// the stored list with the new id first and the earlier ids after it, without repeating
        /// it. Example: stored "5;7" with id 7 gives "7;5", and with id 9 gives "9;5;7".
        /// </summary>
        void ISharesManager.HideShares(int id)
        {
            var result1 = database.GetSharesItem(id);
            if(result1 != null)
            {
                database.Items.Remove(result1);
                _useItems.Add(result1);
            }

            var key = "SHARES";
            var data = id.ToString();
            var htds = GetHideShares(); 
            if (htds.Count > 0)
            {
                if(htds.Contains(id))
                    htds.Remove(id);
                
                foreach (var h in htds)
                {
                    data += ";" + h;
                }
            }
            PlayerPrefs.SetString(key, data);
        }

        /// <summary>
        /// Reads the ';'-separated ids stored under "SHARES". A missing key yields an empty string
        /// and so an empty list. Each part goes through int.Parse, which throws on an empty or
        /// non-numeric part.
        /// </summary>
        public List<int> GetHideShares()
        {
            var key = "SHARES";

            List<int> values = new List<int>();
            var data = PlayerPrefs.GetString(key);
            if (data.CompareTo(string.Empty) == 0)
                return values;
            string[] v = data.Split(';');
            int size = v.Length;
            for (int i = 0; i < size; i++)
            {
                values.Add(int.Parse(v[i]));
            }

            return values;
        }
    }
}
