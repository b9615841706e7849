// Stand-in for the AirConsole Unity plug-in (NDream.AirConsole): no browser and no phones here. The host
// connects devices and sends their messages (ConnectDevice, DisconnectDevice, ReceiveMessage: stand-in
// machinery), messages to phones are printed, profile-picture addresses are answered by the
// UnityEngine.Networking stand-in, and high scores live in an in-memory table. As in the plug-in, events
// reach the game from Update, one frame later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NDream.AirConsole
{
    public delegate void OnReady(string code);
    public delegate void OnConnect(int device_id);
    public delegate void OnDisconnect(int device_id);
    public delegate void OnMessage(int from, JToken data);
    public delegate void OnHighScores(JToken highscores);
    public delegate void OnHighScoreStored(JToken highscore);

    public class AirConsole : MonoBehaviour
    {
        public static AirConsole instance;

        public event OnReady onReady;
        public event OnConnect onConnect;
        public event OnDisconnect onDisconnect;
        public event OnMessage onMessage;
        public event OnHighScores onHighScores;
        public event OnHighScoreStored onHighScoreStored;

        class Device { public string nickname, uid, country; }

        readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();
        readonly List<int> connected = new List<int>();
        readonly List<Action> pending = new List<Action>();
        readonly List<JObject> highScores = new List<JObject>();

        void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // ready once, a frame after start (the scene loaded meanwhile hears it)
        IEnumerator Start()
        {
            yield return null;
            // Always passes the same fixed code; the plug-in passes the screen's own connection
            // code.
            onReady?.Invoke("0000 0000");
        }

        void Update()
        {
            while (pending.Count > 0)
            {
                Action next = pending[0];
                pending.RemoveAt(0);
                next();
            }
        }

        public void ConnectDevice(int deviceId, string nickname, string uid, string country)
        {
            devices[deviceId] = new Device { nickname = nickname, uid = uid, country = string.IsNullOrEmpty(country) ? "us" : country.ToLower() };
            if (!connected.Contains(deviceId)) connected.Add(deviceId);
            pending.Add(() => onConnect?.Invoke(deviceId));
        }

        public void DisconnectDevice(int deviceId)
        {
            connected.Remove(deviceId);
            pending.Add(() => onDisconnect?.Invoke(deviceId));
        }

        public void ReceiveMessage(int deviceId, string json)
        {
            JToken data = JToken.Parse(json);
            if (connected.Contains(deviceId)) pending.Add(() => onMessage?.Invoke(deviceId, data));
        }

        public string GetNickname(int device_id) { return devices.TryGetValue(device_id, out Device d) ? d.nickname : null; }

        public string GetUID(int device_id) { return devices.TryGetValue(device_id, out Device d) ? d.uid : null; }

        public List<int> GetControllerDeviceIds() { return new List<int>(connected); }

        // the master controller is the connected device that connected first
        public int GetMasterControllerDeviceId() { return connected.Count > 0 ? connected[0] : -1; }

        public void Message(int to, object data)
        {
            if (connected.Contains(to)) Debug.Log("phone " + to + " <- " + JsonConvert.SerializeObject(data));
        }

        public void Broadcast(object data)
        {
            foreach (int id in connected) Message(id, data);
        }

        public string GetProfilePicture(string uid, int size = 64)
        {
            return "https://www.airconsole.com/api/profile-picture?uid=" + uid + "&size=" + size;
        }

        // keeps a score only when it beats the stored one of the same players in that level;
        // onHighScoreStored answers with the stored high score, or null when it was no new best
        public void StoreHighScore(string level_name, string level_version, float score, List<string> uids)
        {
            JObject old = highScores.Find(h => InLevel(h, level_name, level_version) && Uids(h).SetEquals(uids));
            JToken stored = null;
            if (old == null || (float)old["score"] < score)
            {
                highScores.Remove(old);
                Device first = uids.Count > 0 ? DeviceOf(uids[0]) : null;
                string country = first != null ? first.country : "us";
                JObject entry = new JObject
                {
                    { "level_name", level_name }, { "level_version", level_version }, { "score", score },
                    { "uids", new JArray(uids) }, { "nicknames", new JArray(uids.Select(u => DeviceOf(u)?.nickname ?? u)) },
                    { "location_country_code", country }, { "location_country_name", new RegionInfo(country).EnglishName }
                };
                highScores.Add(entry);
                stored = entry.DeepClone();
            }
            pending.Add(() => onHighScoreStored?.Invoke(stored));
        }

        // per rank ("world", "friends": the uids and whoever stored a score with them): the top `top`, then the uids' own scores, at most `total`; each with "ranks": {rank: n}
        public void RequestHighScores(string level_name, string level_version, List<string> uids, List<string> ranks, int total, int top)
        {
            List<JObject> level = highScores.Where(h => InLevel(h, level_name, level_version)).OrderByDescending(h => (float)h["score"]).ToList();
            HashSet<string> friends = new HashSet<string>(uids);
            foreach (JObject h in highScores) if (Uids(h).Overlaps(uids)) friends.UnionWith(Uids(h));
            Dictionary<JObject, JObject> picked = new Dictionary<JObject, JObject>();
            foreach (string rank in ranks)
            {
                // Any rank other than "world" and "friends" matches no score here, while the
                // AirConsole service also ranks by country, region and city.
                List<JObject> list = level.FindAll(h => rank == "world" || rank == "friends" && Uids(h).Overlaps(friends));
                foreach (JObject h in list.Where((h, i) => i < top || Uids(h).Overlaps(uids)).Take(total))
                {
                    if (!picked.ContainsKey(h)) picked[h] = new JObject(h) { { "ranks", new JObject() } };
                    picked[h]["ranks"][rank] = list.Count(o => (float)o["score"] > (float)h["score"]) + 1;
                }
            }
            JArray answer = new JArray(level.Where(picked.ContainsKey).Select(h => picked[h]));
            pending.Add(() => onHighScores?.Invoke(answer));
        }

        static bool InLevel(JObject h, string level_name, string level_version)
        {
            return (string)h["level_name"] == level_name && (string)h["level_version"] == level_version;
        }

        static HashSet<string> Uids(JObject h) { return new HashSet<string>(h["uids"].Values<string>()); }

        Device DeviceOf(string uid) { return devices.Values.FirstOrDefault(d => d.uid == uid); }
    }
}
