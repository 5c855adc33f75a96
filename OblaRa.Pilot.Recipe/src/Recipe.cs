/*
 * Collects the settings of one head: parameter groups, corrections, and two dictionaries that map
 * measurement and operand recipes to outputs. Equals and GetHashCode walk the same properties and
 * skip any that are null on this instance. The generic methods manage per-layer outputs in
 * BatchParameters.Layers. SetOutput adds or removes the entry for one layer and one output type,
 * SetOutputs applies it to layers 0 to 9, and IsOutputEnabled and CountNumberOfSelectedLayers read
 * the entries back. Output types match by exact runtime type, so a subclass of T does not count as
 * T.
 */
using System;
using System.Collections.Generic;
using OblaRa.Pilot.Recipe.Utils;

namespace OblaRa.Pilot.Recipe
{
    public class Recipe
    {
        public HeadParameters HeadParameters { get; set; }

        public Product Product { get; set; }

        public FileOutput FileOutput { get; set; }
        
        public CloudOutput CloudOutput { get; set; }
        
        public FillGap FillGap { get; set; }
        
        public XCorrection XCorrection { get; set; }
        
        public ProfileCorrection ZCorrection { get; set; }
        
        public ProfileCorrection TiltCorrection { get; set; }

        /// <summary>
        /// Keys are recipe objects hashed from their property values. Changing a key's properties
        /// while it is in the dictionary can stop lookups from finding it.
        /// </summary>
        public SerializableDictionary<MeasurementRecipe, Out> Measurements { get; set; } =
            new SerializableDictionary<MeasurementRecipe, Out>();

        /// <summary>
        /// Keyed by OperandRecipe, so any operand type, measurement recipes included, may appear
        /// here.
        /// </summary>
        public SerializableDictionary<OperandRecipe, Out> Alus { get; set; } = 
            new SerializableDictionary<OperandRecipe, Out>();

        public BatchParameters BatchParameters { get; set; }

        public FilterProfile FilterProfile { get; set; }

        #region Object
        public override bool Equals(object obj)
        {
            if (!(obj is Recipe another))
            {
                return false;
            }

            // A property that is null on this instance is not compared at all.
            if (HeadParameters != null && !HeadParameters.Equals(another.HeadParameters))
            {
                return false;
            }

            if (Product != null && !Product.Equals(another.Product))
            {
                return false;
            }

            if (FileOutput != null && !FileOutput.Equals(another.FileOutput))
            {
                return false;
            }

            if (FillGap != null && !FillGap.Equals(another.FillGap))
            {
                return false;
            }

            if (FilterProfile != null && !FilterProfile.Equals(another.FilterProfile))
            {
                return false;
            }

            if (CloudOutput != null && !CloudOutput.Equals(another.CloudOutput))
            {
                return false;
            }

            if (XCorrection != null && !XCorrection.Equals(another.XCorrection))
            {
                return false;
            }
            if (ZCorrection != null && !ZCorrection.Equals(another.ZCorrection))
            {
                return false;
            }
            if (TiltCorrection != null && !TiltCorrection.Equals(another.TiltCorrection))
            {
                return false;
            }
            
            // Dictionary equality is entry by entry: both must hold the same count, and every
            // entry of this one must be matched in the other.
            if (Measurements != null && !Measurements.Equals(another.Measurements))
            {
                return false;
            }

            if (Alus != null && !Alus.Equals(another.Alus))
            {
                return false;
            }
            
            if (BatchParameters != null && !BatchParameters.Equals(another.BatchParameters))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // A null property is skipped rather than adding 0, so the hash takes one fold per
            // non-null property.
            var hash = 17;

            if (HeadParameters != null)
            {
                hash = hash * 23 + HeadParameters.GetHashCode();
            }
            
            if (CloudOutput != null)
            {
                hash = hash * 23 + CloudOutput.GetHashCode();
            }
            
            if (FillGap != null)
            {
                hash = hash * 23 + FillGap.GetHashCode();
            }
            
            if (FilterProfile != null)
            {
                hash = hash * 23 + FilterProfile.GetHashCode();
            }
            
            if (Product != null)
            {
                hash = hash * 23 + Product.GetHashCode();
            }
            
            if (FileOutput != null)
            {
                hash = hash * 23 + FileOutput.GetHashCode();
            }
            
            if (XCorrection != null)
            {
                hash = hash * 23 + XCorrection.GetHashCode();
            }
            if (ZCorrection != null)
            {
                hash = hash * 23 + ZCorrection.GetHashCode();
            }
            if (TiltCorrection != null)
            {
                hash = hash * 23 + TiltCorrection.GetHashCode();
            }
            
            if (Measurements != null)
            {
                hash = hash * 23 + Measurements.GetHashCode();
            }
            
            if (Alus != null)
            {
                hash = hash * 23 + Alus.GetHashCode();
            }
            
            if (BatchParameters != null)
            {
                hash = hash * 23 + BatchParameters.GetHashCode();
            }

            return hash;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Counts the layers from 0 to 9 that hold an output of exactly type T; layers outside that
        /// span are never counted. Example: with BatchParameters set, SetOutputs&lt;CSVOut&gt;(3,
        /// v) followed by this call returns 3.
        /// </summary>
        public int CountNumberOfSelectedLayers<T>()
        {
            int count = 0;
            for (int i = 0; i < 10; i++)
            {
                if (IsOutputEnabled<T>(i))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Scans every layer entry in turn. It returns false when BatchParameters is null or when
        /// no entry has both the layer id and exactly type T.
        /// </summary>
        public bool IsOutputEnabled<T>(int layerId)
        {
            if (BatchParameters == null)
            {
                return false;
            }

            foreach (var some in BatchParameters.Layers)
            {
                if (some.Key.Layer == layerId && some.Value.GetType() == typeof(T))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// layers is a count, not an id. Layers 0 to layers-1 are enabled and the rest of 0 to 9
        /// are disabled. Example: 3 enables 0, 1 and 2 and removes any T entries on 3 to 9. A value
        /// of 0 or less disables all ten, and 10 or more enables all ten.
        /// </summary>
        public void SetOutputs<T>(int layers, Value valueType)
        {
            for (int i = 0; i < 10; i++)
            {
                SetOutput<T>(i, i < layers, valueType);
            }
        }

        /// <summary>
        /// Returns true only when it changed the layers by removing or adding an entry. Enabling a
        /// layer that already holds a T entry returns false and leaves that entry, including its
        /// Value, untouched.
        /// </summary>
        public bool SetOutput<T>(int layerId, bool enabled, Value valueType)
        {
            if (BatchParameters == null)
            {
                return false;
            }
            
            foreach (var some in BatchParameters.Layers)
            {
                if (some.Key.Layer == layerId && some.Value.GetType() == typeof(T))
                {
                    if (!enabled)
                    {
                        // The method returns right after Remove, so the foreach never resumes over
                        // the changed dictionary.
                        BatchParameters.Layers.Remove(some.Key);
                        return true;
                    }

                    return false;
                }
            }

            // we have to create an item if we want to enable now
            if (!enabled)
            {
                return false;
            }

            // CreateInstance throws when T has no public parameterless constructor. If T is not an
            // Out, the as cast gives null and nothing is added.
            var newItem = Activator.CreateInstance(typeof(T)) as Out;
            
            if (newItem == null)
            {
                return false;
            }
            
            // Names are 1-based, so layer 9 becomes "L10".
            newItem.Name = $"L{layerId + 1}";

            // The key name combines the full type name and the 0-based layer, for example
            // "OblaRa.Pilot.Recipe.CSVOut2" for layer 2.
            var key = new BatchLayerParameters()
            {
                Name = typeof(T).ToString() + layerId,
                Value = valueType,
                Layer = layerId
            };
            
            BatchParameters.Layers.Add(key,newItem);
            return true;
        }

        #endregion //Methods
    }
}
