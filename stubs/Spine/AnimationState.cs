// Stand-in for the Spine C# runtime (Spine.AnimationState, AnimationStateData, TrackEntry): tracks, queued entries, loops and listener events on the game's time; no mixing or posing.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        internal SkeletonData skeletonData;

        public AnimationStateData(SkeletonData skeletonData)
        {
            if (skeletonData == null) throw new ArgumentException("skeletonData cannot be null.", "skeletonData");
            this.skeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get { return skeletonData; } }

        public float DefaultMix { get; set; }
    }

    public class TrackEntry
    {
        internal Animation animation;
        internal TrackEntry next;
        internal bool loop;
        internal float delay, trackTime, trackLast, nextTrackLast, trackEnd, timeScale = 1f;
        internal float animationStart, animationEnd, animationLast, nextAnimationLast;

        public Animation Animation { get { return animation; } }
        public bool Loop { get { return loop; } set { loop = value; } }
        public float Delay { get { return delay; } set { delay = value; } }
        public float AnimationEnd { get { return animationEnd; } set { animationEnd = value; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }
        public TrackEntry Next { get { return next; } }

        public float AnimationTime
        {
            get
            {
                if (loop)
                {
                    float duration = animationEnd - animationStart;
                    if (duration == 0) return animationStart;
                    return (trackTime % duration) + animationStart;
                }
                return Math.Min(trackTime + animationStart, animationEnd);
            }
        }

        public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnStart() { if (Start != null) Start(this); }
        internal void OnInterrupt() { if (Interrupt != null) Interrupt(this); }
        internal void OnEnd() { if (End != null) End(this); }
        internal void OnDispose() { if (Dispose != null) Dispose(this); }
        internal void OnComplete() { if (Complete != null) Complete(this); }
        internal void OnEvent(Event e) { if (Event != null) Event(this, e); }

        public override string ToString() { return animation == null ? "<none>" : animation.name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        enum EventType { Start, Interrupt, End, Dispose, Complete, Event }

        readonly AnimationStateData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly List<Event> events = new List<Event>();
        readonly List<KeyValuePair<EventType, KeyValuePair<TrackEntry, Event>>> queue = new List<KeyValuePair<EventType, KeyValuePair<TrackEntry, Event>>>();
        bool drainDisabled;
        float timeScale = 1;

        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event TrackEntryEventDelegate Event;

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
            this.data = data;
        }

        public AnimationStateData Data { get { return data; } }
        public List<TrackEntry> Tracks { get { return tracks; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }

        // Advances every track; a queued entry takes over once its delay has passed on the track's time.
        public void Update(float delta)
        {
            delta *= timeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                current.animationLast = current.nextAnimationLast;
                current.trackLast = current.nextTrackLast;
                float currentDelta = delta * current.timeScale;
                if (current.delay > 0)
                {
                    current.delay -= currentDelta;
                    if (current.delay > 0) continue;
                    currentDelta = -current.delay;
                    current.delay = 0;
                }
                TrackEntry next = current.next;
                if (next != null)
                {
                    float nextTime = current.trackLast - next.delay;
                    if (nextTime >= 0)
                    {
                        next.delay = 0;
                        next.trackTime += current.timeScale == 0 ? 0 : (nextTime / current.timeScale + delta) * next.timeScale;
                        current.trackTime += currentDelta;
                        SetCurrent(i, next, true);
                        continue;
                    }
                }
                else if (current.trackLast >= current.trackEnd)
                {
                    // NewTrackEntry sets trackEnd to float.MaxValue, and this stub's TrackEntry
                    // has no TrackEnd setter, so an entry with nothing queued after it stays
                    // current until it is cleared or replaced. Spine's TrackEntry exposes TrackEnd
                    // so that a track can end on its own.
                    tracks[i] = null;
                    Enqueue(EventType.End, current);
                    DisposeNext(current);
                    continue;
                }
                current.trackTime += currentDelta;
            }
            Drain();
        }

        // Fires the keyed events and loop completions passed since the last apply.
        public bool Apply(Skeleton skeleton)
        {
            if (skeleton == null) throw new ArgumentNullException("skeleton", "skeleton cannot be null.");
            // The skeleton is only checked for null and is never posed. Spine's Apply also applies
            // each entry's timelines to the skeleton and mixes from the previous entry, while here
            // only keyed events and completions come out.
            bool applied = false;
            foreach (TrackEntry current in tracks.ToArray())
            {
                if (current == null || current.delay > 0) continue;
                applied = true;
                float animationLast = current.animationLast, animationTime = current.AnimationTime;
                current.animation.FireEvents(animationLast, animationTime, events);
                QueueEvents(current, animationTime);
                events.Clear();
                current.nextAnimationLast = animationTime;
                current.nextTrackLast = current.trackTime;
            }
            Drain();
            return applied;
        }

        void QueueEvents(TrackEntry entry, float animationTime)
        {
            float animationStart = entry.animationStart, animationEnd = entry.animationEnd;
            float duration = animationEnd - animationStart;
            float trackLastWrapped = duration == 0 ? 0 : entry.trackLast % duration;
            int i = 0, n = events.Count;
            for (; i < n; i++)
            {
                Event e = events[i];
                if (e.time < trackLastWrapped) break;
                if (e.time > animationEnd) continue;
                Enqueue(EventType.Event, entry, e);
            }
            bool complete;
            if (entry.loop)
                complete = duration == 0 || trackLastWrapped > entry.trackTime % duration;
            else
                complete = animationTime >= animationEnd && entry.animationLast < animationEnd;
            if (complete) Enqueue(EventType.Complete, entry);
            for (; i < n; i++)
            {
                if (events[i].time < animationStart) continue;
                Enqueue(EventType.Event, entry, events[i]);
            }
        }

        public void ClearTracks()
        {
            bool oldDrainDisabled = drainDisabled;
            drainDisabled = true;
            for (int i = 0, n = tracks.Count; i < n; i++)
                ClearTrack(i);
            tracks.Clear();
            drainDisabled = oldDrainDisabled;
            Drain();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count) return;
            TrackEntry current = tracks[trackIndex];
            if (current == null) return;
            Enqueue(EventType.End, current);
            DisposeNext(current);
            tracks[trackIndex] = null;
            Drain();
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = data.skeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
            bool interrupt = true;
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null)
            {
                if (current.nextTrackLast == -1)
                {
                    // Never applied: it ends without an interrupt.
                    tracks[trackIndex] = null;
                    Enqueue(EventType.Interrupt, current);
                    Enqueue(EventType.End, current);
                    DisposeNext(current);
                    interrupt = false;
                }
                else
                {
                    DisposeNext(current);
                }
            }
            TrackEntry entry = NewTrackEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry, interrupt);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            Animation animation = data.skeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return AddAnimation(trackIndex, animation, loop, delay);
        }

        // A delay of 0 or less starts the entry when the last queued one ends (a looping one at the end of its current loop).
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
            TrackEntry last = ExpandToIndex(trackIndex);
            if (last != null)
                while (last.next != null) last = last.next;
            TrackEntry entry = NewTrackEntry(trackIndex, animation, loop);
            if (last == null)
            {
                SetCurrent(trackIndex, entry, true);
                Drain();
            }
            else
            {
                last.next = entry;
                if (delay <= 0)
                {
                    float duration = last.animationEnd - last.animationStart;
                    if (duration != 0)
                    {
                        if (last.loop)
                            delay += duration * (1 + (int)(last.trackTime / duration));
                        else
                            delay += Math.Max(duration, last.trackTime);
                        // Only DefaultMix is subtracted, because this stub's AnimationStateData
                        // keeps no mix for each pair of animations as Spine's GetMix does, and
                        // since nothing crossfades the new entry just takes over that much early.
                        // For example, a non-looping last entry lasting 2 s at trackTime 0.5, with
                        // DefaultMix 0.2 and delay 0, gives max(2, 0.5) − 0.2 = 1.8.
                        delay -= data.DefaultMix;
                    }
                    else
                    {
                        delay = last.trackTime;
                    }
                }
            }
            entry.delay = delay;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= tracks.Count ? null : tracks[trackIndex];
        }

        TrackEntry ExpandToIndex(int index)
        {
            if (index < tracks.Count) return tracks[index];
            while (tracks.Count <= index) tracks.Add(null);
            return null;
        }

        TrackEntry NewTrackEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry
            {
                animation = animation,
                loop = loop,
                animationEnd = animation.duration,
                animationLast = -1,
                nextAnimationLast = -1,
                trackLast = -1,
                nextTrackLast = -1,
                trackEnd = float.MaxValue,
            };
        }

        // Without mixing, the replaced entry ends as soon as the new one starts.
        void SetCurrent(int index, TrackEntry current, bool interrupt)
        {
            TrackEntry from = ExpandToIndex(index);
            tracks[index] = current;
            if (from != null)
            {
                if (interrupt) Enqueue(EventType.Interrupt, from);
                Enqueue(EventType.End, from);
            }
            Enqueue(EventType.Start, current);
        }

        void DisposeNext(TrackEntry entry)
        {
            for (TrackEntry next = entry.next; next != null; next = next.next)
                Enqueue(EventType.Dispose, next);
            entry.next = null;
        }

        void Enqueue(EventType type, TrackEntry entry, Event e = null)
        {
            queue.Add(new KeyValuePair<EventType, KeyValuePair<TrackEntry, Event>>(type, new KeyValuePair<TrackEntry, Event>(entry, e)));
        }

        // Listeners run after the state change, so one may set or add animations safely.
        void Drain()
        {
            if (drainDisabled) return;
            drainDisabled = true;
            for (int i = 0; i < queue.Count; i++)
            {
                TrackEntry entry = queue[i].Value.Key;
                switch (queue[i].Key)
                {
                    case EventType.Start:
                        entry.OnStart();
                        if (Start != null) Start(entry);
                        break;
                    case EventType.Interrupt:
                        entry.OnInterrupt();
                        if (Interrupt != null) Interrupt(entry);
                        break;
                    case EventType.End:
                        entry.OnEnd();
                        if (End != null) End(entry);
                        goto case EventType.Dispose;
                    case EventType.Dispose:
                        // Entries are not handed back to a pool after Dispose as they are in
                        // Spine, so a TrackEntry held past its Dispose event keeps its values
                        // here, while in Spine it may be reused for another animation.
                        entry.OnDispose();
                        if (Dispose != null) Dispose(entry);
                        break;
                    case EventType.Complete:
                        entry.OnComplete();
                        if (Complete != null) Complete(entry);
                        break;
                    case EventType.Event:
                        Event e = queue[i].Value.Value;
                        entry.OnEvent(e);
                        if (Event != null) Event(entry, e);
                        break;
                }
            }
            queue.Clear();
            drainDisabled = false;
        }
    }
}
