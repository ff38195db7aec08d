/*
 * Runs particle swarm optimization over every T in the scene, where each SyberioTrainerParticle
 * mirrors one trainable's tunable values, its score, a velocity per value and its own best values.
 * StartTraining must run first: it loads the saved global best from a type-named XML file, or else
 * takes a random object's particle, and wraps each object after randomizing it. Each EndEpoch call
 * then reads the scores, updates the global best, writes it and every particle to XML, and moves
 * the particles toward their own best and the global best.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class SyberioTrainerParticle<T> where T : MonoBehaviour, ISyberioTrainable<T> {
    [XmlIgnore]
    public T trainable;
    [XmlElement("Score")]
    public float Score = float.NegativeInfinity;
    [XmlElement("BestScore")]
    public float BestScore = float.NegativeInfinity;
    [XmlArray("Dimensions")]
    public float[] Dimensions;
    [XmlArray("Velocities")]
    public float[] Velocities;
    [XmlArray("BestDimensions")]
    public float[] BestDimensions;
    [XmlElement("DimensionCount")]
    public int DimensionCount;
    /// <summary>
    /// Static, so it is shared by all particles of the same T and filled once, by the first
    /// particle built with a trainable.
    /// </summary>
    [XmlIgnore]
    public static string[] DimensionNames;

    /// <summary>
    /// Used by XmlSerializer; the arrays stay null until they are deserialized or copied into.
    /// </summary>
    public SyberioTrainerParticle() {
        Score = float.NegativeInfinity;
        BestScore = float.NegativeInfinity;
    }

    public SyberioTrainerParticle(T trainable) {
        this.trainable = trainable;
        if (null != trainable) {
            DimensionCount = trainable.DimensionCount;
            Dimensions = new float[DimensionCount];
            Velocities = new float[DimensionCount];
            BestDimensions = new float[DimensionCount];

            // Reading the starting values here also records them as the first personal best,
            // unless the score is itself negative infinity.
            UpdateFromTrainable();
            
            if (DimensionNames == null) {
                DimensionNames = new string[DimensionCount];
                for (int i = 0; i < DimensionCount; ++i) {
                    DimensionNames[i] = trainable.GetDimensionName(i);
                }
            }
        }
    }

    [XmlIgnore]
    public static XmlSerializer Serializer = new XmlSerializer(typeof(SyberioTrainerParticle<T>));
    
    /// <summary>
    /// Takes the other particle's trainable reference, scores and arrays, first resizing the arrays
    /// when the trainable's dimension count differs, as for a best loaded from a file. It does
    /// nothing when the other trainable is null.
    /// </summary>
    public void Copy(SyberioTrainerParticle<T> particle) {
        if (particle != null) {
            trainable = particle.trainable;
            if (null != trainable) {
                Score = particle.Score;
                BestScore = particle.BestScore;
                
                if(DimensionCount != trainable.DimensionCount) {
                    DimensionCount = trainable.DimensionCount;
                    Dimensions = new float[DimensionCount];
                    Velocities = new float[DimensionCount];
                    BestDimensions = new float[DimensionCount];
                }
                
                Array.Copy(particle.Dimensions, Dimensions, Dimensions.Length);
                Array.Copy(particle.Velocities, Velocities, Velocities.Length);
                Array.Copy(particle.BestDimensions, BestDimensions, BestDimensions.Length);
            }
        }
    }

    /// <summary>
    /// A score at or below BestScore leaves the personal best as it is; with no trainable, the
    /// stored Score is returned.
    /// </summary>
    public float UpdateFromTrainable() {
        if (null != trainable) {
            Score = trainable.GetScore();

            for (int i = 0; i < DimensionCount; ++i) {
                Dimensions[i] = trainable.GetDimension(i);
            }

            if (Score > BestScore) {
                BestScore = Score;
                Array.Copy(Dimensions, BestDimensions, DimensionCount);
            }
        }

        return Score;
    }

    /// <summary>
    /// For each dimension, v = w·v + r1·local·(own best − x) + r2·global·(global best − x), then x
    /// += v, and the new value is written to the trainable. Example: x 1, own best 2, global best
    /// 3, v 0.2, all factors 0.5 and r1 = r2 = 1 give 0.1 + 0.5 + 1 = 1.6, so x becomes 2.6.
    /// </summary>
    public void UpdateFromBest(SyberioTrainerParticle<T> globalBest,
                                      float inertiaWeight, float globalAcceleration, float localAcceleration) {
        string info = "Updating " + trainable.name + "from best";
        for (int i = 0; i < DimensionCount; ++i) {
            float currentValue = Dimensions[i];
            float newLocalVelocity = UnityEngine.Random.Range(0f, 1f) * localAcceleration * (BestDimensions[i] - currentValue);
            float newGlobalVelocity = UnityEngine.Random.Range(0f, 1f) * globalAcceleration * (globalBest.BestDimensions[i] - currentValue);
            float inertialVelocity = inertiaWeight * Velocities[i];

            Velocities[i] = inertialVelocity + newLocalVelocity + newGlobalVelocity;
            Dimensions[i] = currentValue + Velocities[i];

            trainable.SetDimension(i, Dimensions[i]);

            info += "\n" + trainable.GetDimensionName(i) + ": " + currentValue + "->" + Dimensions[i] + " (velocity = " + Velocities[i] + " = " + inertialVelocity + " + " + newLocalVelocity + " + " + newGlobalVelocity + ")";
        }
        Debug.Log(info + "\nDone");
    }

    /// <summary>
    /// The given object's DimensionCount sets how many values are written.
    /// </summary>
    public void ApplyToTrainable(T trainable) {
        for (int i = 0; i < trainable.DimensionCount; ++i) {
            trainable.SetDimension(i, Dimensions[i]);
        }
    }
}

public abstract class SyberioTrainer<T> : SyberioExplicitSingletonComponent<SyberioTrainer<T>> 
                                        where T : MonoBehaviour, ISyberioTrainable<T> {
    public bool DrawDebugInfo = true;

    [SerializeField]
    private int epochLimit = 100;
    
    [SerializeField]
    private float globalAcceleration = 0.5f;
    [SerializeField]
    private float localAcceleration = 0.5f;
    [SerializeField]
    private float inertiaWeight = 0.5f;
    
    [SerializeField]
    private float firstEpochRandomFactor = 0.1f;
    [SerializeField]
    private float epochRandomParticleChance = 0.05f;
    
    protected int epoch = 1;
    
    private SyberioTrainerParticle<T> globalBest;
    private SyberioTrainerParticle<T>[] particles;
    private int dimensionCount;

    protected SyberioTrainer() {
    }

    /// <summary>
    /// runInBackground keeps the game, and with it training, running while the window is out of
    /// focus.
    /// </summary>
    public virtual void Start() {
        Instance = this;
        Application.runInBackground = true;
    }

    public virtual void StartTraining() {
        T[] objects = (T[])FindObjectsOfType(typeof(T));
        if (null == objects || objects.Length == 0) {
            throw new System.Exception("No " + typeof(T).Name + " instances found to train.");
        }

        epoch = 1;
        // The first object's count is kept for OnGUI.
        dimensionCount = objects[0].DimensionCount;

        particles = new SyberioTrainerParticle<T>[objects.Length];
        Stream stream = null;
        string bestFilename = Instance.GetType().Name + ".best.xml";
        try {
            stream = File.OpenRead(bestFilename);

            globalBest = (SyberioTrainerParticle<T>)SyberioTrainerParticle<T>.Serializer.Deserialize(stream);
        } catch (Exception) {
            Debug.Log("No past training data found (" + bestFilename + "), sarting with random best.");
            
            globalBest = new SyberioTrainerParticle<T>(objects[UnityEngine.Random.Range(0, objects.Length)]);
        }
        finally {
            if(null != stream) {
                stream.Close();
            }
        }
        
        for (int i = 0; i < particles.Length; ++i) {
            // Randomizing before the particle is built makes the randomized values its first
            // personal best.
            objects[i].PrepareForFirstEpoch(firstEpochRandomFactor);
            particles[i] = new SyberioTrainerParticle<T>(objects[i]);
        }
        
        Debug.Log("Starting training of " + typeof(T).Name + "s");
    }

    public void EndEpoch() {
        for (int i = 0; i < particles.Length; ++i) {
            SyberioTrainerParticle<T> particle = particles[i];
            float score = particle.UpdateFromTrainable();

            // The comparison is against the global best's last score, and copying also brings over
            // the particle's personal best values, which UpdateFromBest steers toward.
            if (score > globalBest.Score) {
                globalBest.Copy(particle);
            }
        }
        
        Debug.Log("End of epoch " + epoch + " training " + typeof(T).Name + "s", this);
        if (globalBest != null && null != globalBest.trainable) {
            Debug.Log("Best is " + globalBest.trainable.name + " with a score of " + globalBest.Score, globalBest.trainable);
        } else {
            Debug.Log("Retained startup best with with a score of " + globalBest.Score);
        }
        
        string filename = Instance.GetType().Name + ".best.xml";
        try {
            // File.Create overwrites the previous epoch's file; write errors are logged and
            // training goes on.
            using (XmlTextWriter writer = new XmlTextWriter(File.Create(filename), Encoding.UTF8)) {
                SyberioTrainerParticle<T>.Serializer.Serialize(writer, globalBest);
            }
        } catch (Exception) {
            Debug.Log("Failed writing global best to file (" + filename + ")", this);
        }
        for (int i = 0; i < particles.Length; ++i) {
            SyberioTrainerParticle<T> particle = particles[i];
            
            filename = Instance.GetType().Name + "."+i+".xml";
            try {
                using (XmlTextWriter writer =
                    new XmlTextWriter(File.Create(filename), Encoding.UTF8)) {
                    SyberioTrainerParticle<T>.Serializer.Serialize(writer, particle);
                }            
            } catch (Exception) {
                Debug.Log("Failed writing particles to file (" + filename + ")", this);
            }
        }
        
        // Example with epochLimit 100: the counter starts at 1, so the 99th call reaches 100 and
        // stops moving particles, while later calls still score and save.
        if (++epoch >= epochLimit) {
            Debug.Log("Training complete for " + typeof(T).Name + "s", this);
        } else {
            print("Update for epoch " + epoch);
            int randomizeParticle = -1;
            // With epochRandomParticleChance 0.05, about one epoch in twenty re-randomizes one
            // particle, which keeps its velocity and has its new values read back.
            if (UnityEngine.Random.Range(0, 1f) < epochRandomParticleChance) {
                print("Randomizing particle");
                randomizeParticle = UnityEngine.Random.Range(0, particles.Length);
            }
            
            for (int i = 0; i < particles.Length; ++i) {
                if (i == randomizeParticle) {
                    particles[i].trainable.PrepareForFirstEpoch(firstEpochRandomFactor);
                    particles[i].UpdateFromTrainable();
                } else {
                    particles[i].UpdateFromBest(globalBest,
                                          inertiaWeight, globalAcceleration, localAcceleration);
                    // Each other particle is moved first and then gets PrepareForNextEpoch with
                    // the new epoch number.
                    particles[i].trainable.PrepareForNextEpoch(epoch);
                }
            }
        }
    }
    
    public void OnGUI() {
        // Nothing is drawn while the global best has no trainable, as for a best loaded from file
        // that no particle has beaten yet.
        if (globalBest != null && null != globalBest.trainable && DrawDebugInfo) {
            string debugInfo = this.name + " output";
            int lineCount = 1;
            int lineHeight = 20;
            int avgPixelCharWidth = 7;
            int maxLineLength = debugInfo.Length;
            
            if (globalBest.Score > float.NegativeInfinity) {
                string text;
                debugInfo += (text = "\n\tBEST: ");
                if (null != globalBest.trainable) {
                    debugInfo += globalBest.trainable.name;
                }
                maxLineLength = Math.Max(text.Length, maxLineLength);
                for (int i = 0; i < dimensionCount; ++i) {
                    debugInfo += (text = "\n\t" + globalBest.trainable.GetDimensionName(i) + ": " + globalBest.Dimensions[i]);
                    
                    maxLineLength = Math.Max(text.Length, maxLineLength);
                }
                
                lineCount += dimensionCount + 1;
            }
            
            
            // Sizes the box at 20 pixels a line and 7 pixels a character. Example: 3 dimensions
            // give 5 lines, a box 100 pixels tall at y 250 on a 600-pixel screen, placed 160
            // pixels from the left.
            GUI.Box(new Rect(160, (Screen.height - lineCount * lineHeight) / 2, maxLineLength * avgPixelCharWidth, lineCount * lineHeight), debugInfo);
        }
    }
}
