// Stand-in for Unity's built-in components that the game touches (Animator, Animation, Camera, MeshRenderer, ParticleSystem).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Keeps its parameters; no state machine runs.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public bool isInitialized { get { return isActiveAndEnabled; } }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
    }

    /// <summary>Play answers true; nothing moves.</summary>
    public class Animation : Behaviour
    {
        /// <summary>
        /// The real Animation.Play answers false when no clip has that name; this one never does.
        /// </summary>
        public bool Play(string animation) { return true; }
        public void Stop() { }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, or null.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    /// <summary>
    /// Emits nothing: GetParticles gives back what SetParticles stored. isPlaying is true from Play
    /// for main.duration seconds of simulated time (always, when main.loop), or until Stop.
    /// </summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = value; } }
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return system.simulationSpace; } set { system.simulationSpace = value; } }
            public Transform customSimulationSpace { get { return system.customSimulationSpace; } set { system.customSimulationSpace = value; } }
        }

        private int maxParticles = 1000;
        private float duration = 5f;
        private bool loop;
        private ParticleSystemSimulationSpace simulationSpace;
        private Transform customSimulationSpace;
        private bool played;
        private float playedAt;
        private Particle[] particles = new Particle[0];

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying
        {
            get { return played && gameObject.activeInHierarchy && (loop || Time.time - playedAt < duration); }
        }

        public void Play()
        {
            played = true;
            playedAt = Time.time;
        }

        /// <summary>
        /// This Stop also drops the stored particles. The real Stop() by default only stops
        /// emitting and lets live particles finish their lifetime.
        /// </summary>
        public void Stop()
        {
            played = false;
            particles = new Particle[0];
        }

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }

        /// <summary>
        /// Stored particles never age or die here. The real system lowers remainingLifetime every
        /// frame and drops particles that have expired.
        /// </summary>
        public void SetParticles(Particle[] buffer, int size)
        {
            particles = new Particle[Math.Min(size, buffer.Length)];
            Array.Copy(buffer, particles, particles.Length);
        }
    }

}
