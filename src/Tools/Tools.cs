/*
 * Holds small shared helpers: a two-state filter that fuses an acceleration reading with a speed
 * reading, a depth-first component collector for transform trees, a save file name and a
 * MonoBehaviour that holds a Hashtable. In the filter, each Update integrates acceleration minus a
 * learned bias to predict speed. It then corrects that prediction and the bias with the measured
 * speed, weighted by a 2x2 covariance.
 */
using UnityEngine;

namespace Tools{
    public class KalmanFilter {
        #region Inputs

        /// <summary>
        /// Process noise added to the speed variance and bias variance per step, and a small term
        /// that stops residualVariance from reaching zero.
        /// </summary>
        private float transitionFactor,
                      noiseGain,
                      epsilon;
        #endregion

        #region Variables

        /// <summary>
        /// Filter state kept across calls: the speed estimate and the acceleration bias; innovation
        /// and the residuals are per-call intermediates.
        /// </summary>
        private float estimate,
                      innovation,
                      bias,
                      residualVariance,
                      residual;

        private float[,] covariance = new float[2, 2];
        private float [] gain = new float[2];
        #endregion

        #region Main procedures

        /// <summary>
        /// ResetState clears bias and covariance but not estimate, which starts at 0 unless
        /// SetEstimate is called.
        /// </summary>
        public KalmanFilter() {
            ResetState();
            SetDefaults();
        }

        public float Update(float speed,
                            float accel,
                            float deltaT) {
            innovation = accel - bias;
            // Prediction step: the estimate advances by bias-corrected acceleration times deltaT.
            estimate = estimate + deltaT * innovation;

            covariance[0, 0] = covariance[0, 0] + deltaT * (deltaT * covariance[1, 1] - covariance[0, 1] - covariance[1, 0] + transitionFactor);
            covariance[0, 1] = covariance[0, 1] - deltaT * covariance[1, 1];
            covariance[1, 0] = covariance[1, 0] - deltaT * covariance[1, 1];
            covariance[1, 1] = covariance[1, 1] + noiseGain * deltaT;

            // Gain is covariance over this sum. With zero covariance after a reset, the first
            // call's gain[0] is 0.8*deltaT over itself plus 0.00001, close to 1, so the speed
            // reading is trusted almost fully.
            residualVariance = covariance[0, 0] + epsilon;

            gain[0] = covariance[0, 0] / residualVariance;
            gain[1] = covariance[1, 0] / residualVariance;

            residual = speed - estimate;

            estimate = estimate + gain[0] * residual;
            bias = bias + gain[1] * residual;

            // the lower row first: it takes the upper row as predicted
            covariance[1, 0] = covariance[1, 0] - gain[1] * covariance[0, 0];
            covariance[1, 1] = covariance[1, 1] - gain[1] * covariance[0, 1];
            covariance[0, 0] = covariance[0, 0] - gain[0] * covariance[0, 0];
            covariance[0, 1] = covariance[0, 1] - gain[0] * covariance[0, 1];
            return estimate;
        }
        #endregion

        #region Get/Set
        public void SetEstimate(float Value) {
            estimate = Value;
        }


        public float GetInnovation() {
            return innovation;
        }


        public void SetTransitionFactor(float Value) {
            transitionFactor = Value;
        }


        public float GetTransitionFactor() {
            return transitionFactor;
        }


        public void SetNoiseGain(float Value) {
            noiseGain = Value;
        }

        public float GetNoiseGain() {
            return noiseGain;
        }


        public void SetEpsilon(float Value) {
            epsilon = Value;
        }


        public float GetEpsilon() {
            return epsilon;
        }


        #endregion

        #region Internal methods

        public void ResetState() {
            bias = 0.0F;
            covariance[0, 0] = 0.0F;
            covariance[0, 1] = 0.0F;
            covariance[1, 0] = 0.0F;
            covariance[1, 1] = 0.0F;
        }

        public void SetDefaults() {
            transitionFactor = 0.8F;
            noiseGain = 5.0F;
            epsilon = 0.00001F;
        }
        #endregion
    }
    //end class


    public static class ComponentExtensions {
        /// <summary>
        /// Depth-first and pre-order: root first, then each child's subtree in sibling order. Only
        /// the first T found on each transform is taken.
        /// </summary>
        public static T[] GetChildComponents<T>(this Transform root) where T : Component {
            System.Collections.Generic.List<T> result = new System.Collections.Generic.List<T>();
            CollectChildComponents<T>(root, ref result);
            return result.ToArray();
        }

        public static T[] GetChildComponents<T>(this GameObject root) where T : Component {
            System.Collections.Generic.List<T> result = new System.Collections.Generic.List<T>();
            CollectChildComponents<T>(root.transform, ref result);
            return result.ToArray();
        }

        private static void CollectChildComponents<T>(Transform root, ref System.Collections.Generic.List<T> result) where T : Component {
            T component = root.GetComponent<T>();
            if (component != null) {
                result.Add(component);
            }

            // Iterating a Transform enumerates its direct children; recursion reaches deeper
            // levels.
            foreach (Transform child in root) {
                CollectChildComponents<T>(child, ref result);
            }
        }
    }//end static 


    public class SaveSettings {
        /// <summary>
        /// Shared static file name; other code can reassign it at runtime.
        /// </summary>
        public static string SaveFileName = "SaveData.cjc";
    }//end class


    public class DataHolder : MonoBehaviour {
        /// <summary>
        /// Not created here; stays null until some other code assigns it.
        /// </summary>
        public System.Collections.Hashtable Entries;
    }
}
