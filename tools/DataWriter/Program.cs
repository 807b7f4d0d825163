using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;

using IslandsManagerTypes;
using Managers;
using Managers.Serialization;
using Managers.Serialization.Bin;

namespace DataWriter
{
    /// <summary>
    /// Writes the managers' bundled data (src/Resources/Managers/<Name>.bytes, read by Manager.Load,
    /// and <Name>Default.bytes, read by SerializableManager.RestoreDefaultData) in the managers' Bin
    /// format (EncryptionType.PrivateKey), signed with the project's private key, and with a second
    /// folder the remote configurations that the game server's stand-in serves (configurations/), and
    /// with a third the install's expansion files (WriteExpansionFiles):
    ///
    ///     dotnet run --project tools/DataWriter -- src/Resources/Managers stubs/GameServer stubs/UnityEngine/Android/install
    /// </summary>
    public static class Program
    {
        /// <summary>Where the game asks the server, the bundles and the time: this machine.</summary>
        const string LocalServer = "http://127.0.0.1:47080/";

        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: DataWriter FOLDER [SERVER-FOLDER [INSTALL-FOLDER]]");
                return 2;
            }

            string folder = args[0];
            Write(folder, "AdManager", s => { Field(s, "rewardVideoReward", 10); Field(s, "rewardVideoPlacement", "rewardedVideo"); });
            Write(folder, "AssetBundlesManager", s => { Field(s, "bundleUrl", LocalServer + "bundles"); Field(s, "downloadRetryCount", 3); });
            Write(folder, "CloudSaveManager", s => Field(s, "cloudSaveVersion", 1));
            Write(folder, "IslandsManager", WriteIslands);
            Write(folder, "MessagesManager", WriteMessages);
            Write(folder, "NotificationsManager", s => { });
            Write(folder, "PlayerManager", s => { Field(s, "baseMaxLifes", 5); Field(s, "lifeRegenerationTime", 1200f); Field(s, "dailyAwardsBaseGold", 20); Field(s, "firstZeroLifesReward", 1); });
            Write(folder, "ShopManager", WriteProducts);
            Write(folder, "SocialManager", s =>
            {
                Field(s, "fbNotificationsDownloadDelay", 60f); Field(s, "kingsScoreDownloadDelay", 3600f);
                Field(s, "perFriendKingReward", 10f); Field(s, "perFriendKingReward2", 5f); Field(s, "perFriendKingRewardChange", 5); Field(s, "maxKingReward", 100);
                Field(s, "fbConnectReward", 50); Field(s, "inviteReward", 10); Field(s, "inviteImageURL", LocalServer + "invite.png");
            });
            Write(folder, "TranslationManager", s => Strings(s, "avaibleLanguages", "english", "polish"));

            // A new player's progress: each manager's own SerializeData after its bundled data. The
            // managers read each other's bundled data from this folder while they load.
            UnityEngine.Resources.folder = Path.GetDirectoryName(Path.GetFullPath(folder));
            foreach (var type in new[] { typeof(AssetBundlesManager), typeof(CloudSaveManager), typeof(IslandsManager), typeof(MessagesManager), typeof(NotificationsManager), typeof(PlayerManager), typeof(ShopManager), typeof(SocialManager), typeof(TranslationManager) })
            {
                var manager = (SerializableManager)Activator.CreateInstance(type, true);
                manager.Load(File.ReadAllBytes(Path.Combine(folder, type.Name + ".bytes")));
                if (manager is IslandsManager)
                {
                    // No game of the day is drawn yet: an empty queue, which the game draws anew.
                    var gameOfTheDay = (GameOfTheDayData)typeof(IslandsManager).GetField("gameOfTheDay", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
                    gameOfTheDay.gamesQueue = new GameOfTheDayData.GamePair[0];
                }
                Write(Path.Combine(folder, type.Name + "Default.bytes"), s => { Header(s, type.Name); manager.SerializeData(s); });
            }

            // The server's remote configuration: one more life.
            if (args.Length >= 2)
                Write(Path.Combine(args[1], "configurations"), "PlayerManager", s => Field(s, "baseMaxLifes", 6));
            if (args.Length == 3)
                WriteExpansionFiles(args[2], args[1]);
            return 0;
        }

        /// <summary>
        /// The expansion files, blank placeholders of version 1: the base one beside the install
        /// (obb/main.1.PACKAGE.obb), and a downloadable part for each island after the first, which the
        /// server serves as bundles/1/islandN.obb. The game's own ObbData describes each in the
        /// install's assets/obb.json; assets/dependecy.json gives each part no other part it needs.
        /// </summary>
        static void WriteExpansionFiles(string install, string server)
        {
            const int version = 1;
            var files = new List<string> { Blank(Path.Combine(install, "obb", "main." + version + "." + UnityEngine.Application.bundleIdentifier + ".obb")) };
            for (int i = 2; i <= IslandGames.Length; i++)
                files.Add(Blank(Path.Combine(server, "bundles", version.ToString(), "island" + i + ".obb")));

            var obb = new JsonObject();
            var dependencies = new JsonObject();
            foreach (var file in files)
            {
                var data = new ObbData(file, version);
                obb[data.fileName] = new JsonObject { ["version"] = data.version, ["size"] = data.size, ["hash"] = Convert.ToBase64String(data.fileHash), ["downloadable"] = data.downloadable };
                if (data.downloadable) dependencies[data.fileName] = new JsonArray();
            }
            Directory.CreateDirectory(Path.Combine(install, "assets"));
            File.WriteAllText(Path.Combine(install, "assets", "obb.json"), obb.ToJsonString());
            File.WriteAllText(Path.Combine(install, "assets", "dependecy.json"), dependencies.ToJsonString());
            Console.WriteLine("wrote {0} expansion files and {1}", files.Count, Path.Combine(install, "assets"));
        }

        static string Blank(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[1024]);
            return path;
        }

        static void Write(string folder, string manager, Action<Serializer> fields)
        {
            string path = Path.Combine(folder, manager + ".bytes");
            Write(path, s => { Header(s, manager); fields(s); });
            Console.WriteLine("wrote {0} ({1} bytes)", path, new FileInfo(path).Length);
        }

        static void Header(Serializer s, string manager) { Field(s, "manager", manager); }

        static void Field(Serializer s, string name, string value) { s.WriteStartField(name); s.Write(value); s.WriteEndField(); }
        static void Field(Serializer s, string name, int value) { s.WriteStartField(name); s.Write(value); s.WriteEndField(); }
        static void Field(Serializer s, string name, float value) { s.WriteStartField(name); s.Write(value); s.WriteEndField(); }

        static void Strings(Serializer s, string name, params string[] values)
        {
            s.WriteStartField(name);
            s.WriteStartContainer(values.Length);
            foreach (var value in values) { s.WriteStartElement(); s.Write(value); s.WriteEndElement(); }
            s.WriteEndContainer();
            s.WriteEndField();
        }

        static void UInts(Serializer s, string name, params uint[] values)
        {
            s.WriteStartField(name);
            s.WriteStartContainer(values.Length);
            foreach (var value in values) { s.WriteStartElement(); s.Write(value); s.WriteEndElement(); }
            s.WriteEndContainer();
            s.WriteEndField();
        }

        /// <summary>
        /// The map: seven islands in a chain, each opening once its parent has enough stars, with one
        /// game for each minigame whose scripts in src/ hold a game (its scene has the game's name), and
        /// the additional island with the HinaMatsuri game.
        /// </summary>
        static readonly string[][] IslandGames =
        {
            new[] { "BLO", "BOU", "BR", "BRN", "BUB", "BUB2", "CAR", "CAT", "CD" },
            new[] { "CF", "CON", "CS", "DODO", "DP", "DU", "EAS", "EC", "EGG", "FIST" },
            new[] { "FLA", "FPD", "GOLF", "HC", "HH", "HY", "ICY", "INV", "JOT" },
            new[] { "JP", "LJ", "LW", "M3", "MEM", "MMM", "MT", "PEN", "PM" },
            new[] { "RS", "RUN", "SAV", "SH", "SPI", "SPL", "SRU", "SS" },
            new[] { "TTH", "UMAN", "WAT", "WM", "WTC", "kf", "ARK", "BC" },
            new[] { "BF", "Cell", "FruitSnake", "Zuma", "TPuzzle", "TowerBuilder", "TowerBuilder2", "SpaceJourney" },
        };

        /// <summary>The games whose own scripts start them on the player's tap (they call StartGame).</summary>
        static readonly HashSet<string> TapToStartGames = new HashSet<string> { "BC", "BF", "BOU", "BR", "BRN", "BUB2", "CAT", "CD", "CF", "CON", "Cell", "DODO", "DP", "EAS", "EC", "FIST", "FPD", "FruitSnake", "HH", "HY", "ICY", "MMM", "MT", "PM", "RUN", "SAV", "SPI", "SPL", "SRU", "TowerBuilder2", "WAT", "kf" };

        static readonly HashSet<string> HorizontalGames = new HashSet<string> { "EC", "FPD", "kf", "TowerBuilder", "TowerBuilder2", "SpaceJourney" };

        static IslandsManager.GameData Game(string name)
        {
            var game = new IslandsManager.GameData();
            game.name = name;
            game.timed = true;
            game.timeLimit = 60f;
            game.difficultyModifier = 1f;
            game.canContinue = true;
            game.autostart = !TapToStartGames.Contains(name);
            game.orientation = HorizontalGames.Contains(name) ? Minigame.GameOrientation.Horizontal : Minigame.GameOrientation.Vertical;
            game.starsRequirements = new[] { 100, 250, 500 };
            return game;
        }

        /// <summary>The built-in messages, their texts in the translations' "messages" group: the lives
        /// that friends sent, the first start's dialog, the version notes (not shown) and the gift when
        /// the lives first run out.</summary>
        static void WriteMessages(Serializer s)
        {
            s.WriteStartField("lifeMessage");
            ManagersHelper.Write(s, new MessagesManager.Message { messageId = "lifes", title = "#[[messages:life_title]]", description = "#[[messages:life_description]]", icon = "", action = ServerSDK.Messages.MessageAction.Hide });
            s.WriteEndField();
            Dialog(s, "firstTimeDialog", "first_time", true);
            Dialog(s, "versionMessage", "version", false);
            Dialog(s, "firstZeroLife", "first_zero_life", true);
            Field(s, "versionNumber", 1);
            Field(s, "messagesDownloadDelay", 3600f);
        }

        static void Dialog(Serializer s, string field, string text, bool autoShow)
        {
            s.WriteStartField(field);
            ManagersHelper.Write(s, new MessagesManager.MessageDialog { messageId = "", title = "#[[messages:" + text + "_title]]", description = "#[[messages:" + text + "_description]]", image = "", autoShow = autoShow });
            s.WriteEndField();
        }

        /// <summary>The store's products: the gold packs sold for money (the store knows them by
        /// sku), and the products sold for gold: going on after a loss, all lives back, one more
        /// life for good, and the additional island's HinaMatsuri.</summary>
        static void WriteProducts(Serializer s)
        {
            var packs = new CacheDictionary<string, ShopManager.SystemProduct>();
            foreach (var pack in new[] { GoldPack("gold_small", 100, 0.99f), GoldPack("gold_big", 600, 4.99f) })
                packs.data[pack.id] = pack;
            s.WriteStartField("systemProducts");
            ManagersHelper.Write(s, packs);
            s.WriteEndField();

            var products = new CacheDictionary<string, ShopManager.GameProduct>();
            foreach (var product in new[] { GameProduct("continue", 50, true), GameProduct("regen", 100, true), GameProduct("maxLifes", 200, false), GameProduct("HinaMatsuri", 100, false) })
                products.data[product.id] = product;
            s.WriteStartField("gameProducts");
            ManagersHelper.Write(s, products);
            s.WriteEndField();
        }

        static ShopManager.SystemProduct GoldPack(string sku, int gold, float price)
        {
            return new ShopManager.SystemProduct { id = sku, sku = sku, item = "gold", quantity = gold, price = price, consumable = true, icon = "", shadows = "" };
        }

        static ShopManager.GameProduct GameProduct(string item, int price, bool consumable)
        {
            return new ShopManager.GameProduct { id = item, item = item, quantity = 1, price = price, consumable = consumable, icon = "", shadows = "" };
        }

        static void WriteIslands(Serializer s)
        {
            var islands = new List<IslandData>();
            for (int i = 0; i < IslandGames.Length; i++)
            {
                var island = new IslandData();
                island.name = "island" + (i + 1);
                island.starsToUnlock = i == 0 ? 0 : 10;
                // The parent is linked as IslandData.SetupParent does when the game loads the map.
                typeof(IslandData).GetField("parentIsland", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(island, i == 0 ? null : islands[i - 1]);
                foreach (var name in IslandGames[i]) island.games[name] = Game(name);
                islands.Add(island);
            }

            s.WriteStartField("islands");
            s.WriteStartDictionary(islands.Count);
            foreach (var island in islands)
            {
                s.WriteStartDictionaryEntry();
                s.WriteStartDictionaryKey(); s.Write(island.name); s.WriteEndDictionaryKey();
                s.WriteStartDictionaryValue();
                island.GeneratedSerialize(s);
                s.WriteEndDictionaryValue();
                s.WriteEndDictionaryEntry();
            }
            s.WriteEndDictionary();
            s.WriteEndField();

            var additional = new AdditionalIslandData();
            additional.name = "additional";
            var hina = new AdditionalGameData();
            hina.name = "HinaMatsuri";
            hina.timed = true;
            hina.timeLimit = 60f;
            hina.starsRequirements = new[] { 100, 250, 500 };
            // The dolls' festival of 3 March, free for its week, then bought for gold or played for an ad.
            hina.specialDate = hina.freeFrom = new DateTime(2026, 3, 3, 0, 0, 0, DateTimeKind.Utc);
            hina.freeUntil = hina.freeFrom.AddDays(7);
            hina.purchaseId = "HinaMatsuri";
            additional.games[hina.name] = hina;
            s.WriteStartField("additionalIsland");
            additional.GeneratedSerialize(s);
            s.WriteEndField();

            Field(s, "firstIslandName", "island1");
            UInts(s, "ranksExperienceValues", 0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500);
            UInts(s, "experiencePerStar", 10, 20, 30);
        }

        /// <summary>
        /// Writes one PrivateKey file: body writes the content (for a manager's bundled defaults,
        /// the "manager" header field with the manager's type name, then its Serialize fields),
        /// and the file is signed with the project's private key. The file is written next to
        /// path first and moved over it only when complete.
        /// </summary>
        public static void Write(string path, Action<Serializer> body)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);

            string temp = path + ".tmp";
            using (BinSerializer serializer = new BinSerializer(new PrivateKeyResolver(), BinHeader.EncryptionType.PrivateKey, File.Open(temp, FileMode.Create, FileAccess.Write)))
            {
                body(serializer);
                serializer.Finish();
            }
            File.Move(temp, path, true);
        }
    }
}
