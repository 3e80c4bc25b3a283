// Stand-in for the Spine C# runtime (Spine.AnimationState, TrackEntry, Animation, Event, EventData, Skeleton, SkeletonData, Skin, Bone, AtlasPage, SkeletonJson): track timing and events, no posing or drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Spine
{
    public class AtlasPage
    {
        public string name;
        public int width;
        public int height;
    }

    public class Animation
    {
        internal string name;
        internal float duration;
        // Keyed events, sorted by time.
        internal List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }

        public override string ToString() { return name; }

        // Events keyed after lastTime up to and including time; a lastTime past time means the loop wrapped.
        internal void FireEvents(float lastTime, float time, List<Event> firedEvents)
        {
            if (events.Count == 0)
                return;
            if (lastTime > time)
            {
                FireEvents(lastTime, int.MaxValue, firedEvents);
                lastTime = -1f;
            }
            else if (lastTime >= events[events.Count - 1].time)
            {
                return;
            }
            foreach (Event e in events)
                if (e.time > lastTime && e.time <= time)
                    firedEvents.Add(e);
        }
    }

    public class EventData
    {
        internal string name;

        public EventData(string name)
        {
            if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
            this.name = name;
        }

        public string Name { get { return name; } }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public override string ToString() { return name; }
    }

    public class Event
    {
        internal readonly EventData data;
        internal readonly float time;

        public Event(float time, EventData data)
        {
            if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
            this.time = time;
            this.data = data;
            Int = data.Int;
            Float = data.Float;
            String = data.String;
        }

        public EventData Data { get { return data; } }
        public float Time { get { return time; } }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public override string ToString() { return data.name; }
    }

    public class BoneData
    {
        internal string name;
        internal BoneData parent;
        internal float x, y, rotation, scaleX = 1, scaleY = 1;

        public BoneData(string name, BoneData parent)
        {
            if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
            this.name = name;
            this.parent = parent;
        }

        public string Name { get { return name; } }
        public BoneData Parent { get { return parent; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }
        public float ScaleY { get { return scaleY; } set { scaleY = value; } }
    }

    public class Bone
    {
        internal BoneData data;
        internal Skeleton skeleton;
        internal float x, y, rotation, scaleX, scaleY;

        public Bone(BoneData data, Skeleton skeleton)
        {
            // Neither argument is null-checked, unlike Spine's Bone constructor, which throws
            // ArgumentNullException. Here a null data fails with NullReferenceException in
            // SetToSetupPose.
            this.data = data;
            this.skeleton = skeleton;
            SetToSetupPose();
        }

        public BoneData Data { get { return data; } }
        public Skeleton Skeleton { get { return skeleton; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }
        public float ScaleY { get { return scaleY; } set { scaleY = value; } }

        public void SetToSetupPose()
        {
            x = data.x;
            y = data.y;
            rotation = data.rotation;
            scaleX = data.scaleX;
            scaleY = data.scaleY;
        }

        public override string ToString() { return data.name; }
    }

    public class Skin
    {
        internal string name;

        public Skin(string name)
        {
            if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
            this.name = name;
        }

        public string Name { get { return name; } }

        public override string ToString() { return name; }
    }

    public class SkeletonData
    {
        internal string name;
        internal List<BoneData> bones = new List<BoneData>();
        internal List<Skin> skins = new List<Skin>();
        internal List<EventData> events = new List<EventData>();
        internal List<Animation> animations = new List<Animation>();
        // Data with no skeleton file behind it: every animation, skin and bone asked for exists,
        // and an animation lasts one second.
        internal bool placeholder;

        public string Name { get { return name; } set { name = value; } }
        public List<Skin> Skins { get { return skins; } }
        public List<EventData> Events { get { return events; } }
        public List<Animation> Animations { get { return animations; } }

        public BoneData FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException("boneName", "boneName cannot be null.");
            BoneData bone = bones.Find(b => b.name == boneName);
            if (bone == null && placeholder)
                bones.Add(bone = new BoneData(boneName, null));
            return bone;
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException("skinName", "skinName cannot be null.");
            Skin skin = skins.Find(s => s.name == skinName);
            if (skin == null && placeholder)
                skins.Add(skin = new Skin(skinName));
            return skin;
        }

        public EventData FindEvent(string eventDataName)
        {
            if (eventDataName == null) throw new ArgumentNullException("eventDataName", "eventDataName cannot be null.");
            return events.Find(e => e.name == eventDataName);
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName", "animationName cannot be null.");
            Animation animation = animations.Find(a => a.name == animationName);
            if (animation == null && placeholder)
                animations.Add(animation = new Animation(animationName, 1f));
            return animation;
        }

        public override string ToString() { return name ?? base.ToString(); }
    }

    public class Skeleton
    {
        internal SkeletonData data;
        internal List<Bone> bones = new List<Bone>();
        internal Skin skin;
        internal float time;
        internal float scaleX = 1, scaleY = 1;
        internal float x, y;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
            this.data = data;
            foreach (BoneData boneData in data.bones)
                bones.Add(new Bone(boneData, this));
        }

        public SkeletonData Data { get { return data; } }
        public Skin Skin { get { return skin; } set { SetSkin(value); } }
        public float Time { get { return time; } set { time = value; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }
        public float ScaleY { get { return scaleY; } set { scaleY = value; } }

        public void Update(float delta) { time += delta; }

        public void SetToSetupPose() { SetBonesToSetupPose(); }

        public void SetBonesToSetupPose()
        {
            foreach (Bone bone in bones)
                bone.SetToSetupPose();
        }

        public Bone FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException("boneName", "boneName cannot be null.");
            Bone bone = bones.Find(b => b.data.name == boneName);
            // Spine's Skeleton.FindBone searches only the skeleton's own bones and returns null.
            // This stub also adds a bone for any BoneData the data finds, including one that a
            // placeholder SkeletonData creates, so lookups can grow the bone list.
            if (bone == null)
            {
                BoneData boneData = data.FindBone(boneName);
                if (boneData != null)
                    bones.Add(bone = new Bone(boneData, this));
            }
            return bone;
        }

        public void SetSkin(string skinName)
        {
            Skin foundSkin = data.FindSkin(skinName);
            if (foundSkin == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
            SetSkin(foundSkin);
        }

        /// <summary>
        /// Only the reference is stored. Spine's SetSkin also attaches the new skin's attachments
        /// to the slots, which this stub does not model.
        /// </summary>
        public void SetSkin(Skin newSkin) { skin = newSkin; }

        public override string ToString() { return data.name ?? base.ToString(); }
    }

    // Reads the parts of a Spine JSON skeleton that timing needs: bones, skins, events and each animation's
    // duration (its latest key) and keyed events.
    public class SkeletonJson
    {
        public float Scale { get; set; } = 1f;

        public SkeletonData ReadSkeletonData(TextReader reader)
        {
            using (JsonDocument doc = JsonDocument.Parse(reader.ReadToEnd()))
            {
                JsonElement root = doc.RootElement;
                var data = new SkeletonData();
                JsonElement e;
                if (root.TryGetProperty("bones", out e))
                {
                    foreach (JsonElement b in e.EnumerateArray())
                    {
                        // A parent name that was not read earlier in the array gives a root bone
                        // here, where Spine's SkeletonJson throws an exception naming the missing
                        // parent.
                        BoneData parent = b.TryGetProperty("parent", out JsonElement p) ? data.FindBone(p.GetString()) : null;
                        var bone = new BoneData(b.GetProperty("name").GetString(), parent);
                        bone.x = Float(b, "x", 0) * Scale;
                        bone.y = Float(b, "y", 0) * Scale;
                        bone.rotation = Float(b, "rotation", 0);
                        bone.scaleX = Float(b, "scaleX", 1);
                        bone.scaleY = Float(b, "scaleY", 1);
                        data.bones.Add(bone);
                    }
                }
                if (root.TryGetProperty("skins", out e))
                {
                    if (e.ValueKind == JsonValueKind.Array)
                        foreach (JsonElement s in e.EnumerateArray())
                            data.skins.Add(new Skin(s.GetProperty("name").GetString()));
                    else
                        foreach (JsonProperty s in e.EnumerateObject())
                            data.skins.Add(new Skin(s.Name));
                }
                if (root.TryGetProperty("events", out e))
                {
                    foreach (JsonProperty ev in e.EnumerateObject())
                    {
                        var eventData = new EventData(ev.Name);
                        eventData.Int = (int)Float(ev.Value, "int", 0);
                        eventData.Float = Float(ev.Value, "float", 0);
                        eventData.String = ev.Value.TryGetProperty("string", out JsonElement s) ? s.GetString() : string.Empty;
                        data.events.Add(eventData);
                    }
                }
                if (root.TryGetProperty("animations", out e))
                {
                    foreach (JsonProperty a in e.EnumerateObject())
                    {
                        var animation = new Animation(a.Name, MaxTime(a.Value));
                        if (a.Value.TryGetProperty("events", out JsonElement keys))
                        {
                            foreach (JsonElement key in keys.EnumerateArray())
                            {
                                EventData eventData = data.FindEvent(key.GetProperty("name").GetString());
                                if (eventData == null) throw new Exception("Event not found: " + key.GetProperty("name").GetString());
                                var ev = new Event(Float(key, "time", 0), eventData);
                                if (key.TryGetProperty("int", out JsonElement i)) ev.Int = i.GetInt32();
                                if (key.TryGetProperty("float", out JsonElement f)) ev.Float = f.GetSingle();
                                if (key.TryGetProperty("string", out JsonElement s)) ev.String = s.GetString();
                                animation.events.Add(ev);
                            }
                            animation.events.Sort((x, y) => x.time.CompareTo(y.time));
                        }
                        data.animations.Add(animation);
                    }
                }
                return data;
            }
        }

        static float Float(JsonElement obj, string name, float defaultValue)
        {
            return obj.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        // An animation lasts until its last key in any timeline.
        static float MaxTime(JsonElement e)
        {
            float max = 0;
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in e.EnumerateObject())
                    max = Math.Max(max, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : MaxTime(p.Value));
            }
            else if (e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in e.EnumerateArray())
                    max = Math.Max(max, MaxTime(item));
            }
            return max;
        }
    }
}
