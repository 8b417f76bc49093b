// Start-up loading: the data tables (CSV files under streaming assets, one per BaseModel class), the language
// texts, the sprite atlases and the effect sounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GarnoVik.Loading
{
    public class AssetLoaderHelper
    {
        public const string CSV_FOLDER = "csv/";
        private const string AUDIO_FOLDER = "Audio/";

        // Every table, one a frame, telling progress (0..1] after each; 1 when all are in.
        public IEnumerator loadCSV(Action<float> progress)
        {
            List<Type> models = getModelTypes();
            for (int i = 0; i < models.Count; i++)
            {
                loadTable(models[i]);
                progress((i + 1) / (float)models.Count);
                yield return null;
            }
            if (models.Count == 0)
            {
                progress(1f);
            }
        }

        public void loadLanguageCSVOnly()
        {
            loadTable(typeof(TextModel));
        }

        public void loadTextures()
        {
            SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("gui_all");
            SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("Big_Map");
        }

        // The sounds the effects table names, so the first battle does not wait for them.
        public void loadSounds()
        {
            foreach (EffectModel effect in EffectModel.getAllExcelRows())
            {
                loadSound(effect.Sound);
                loadSound(effect.LowEndSound);
            }
        }

        private static void loadSound(string sound)
        {
            if (!string.IsNullOrEmpty(sound))
            {
                SoundCache.Instance.audioClipByFileName(AUDIO_FOLDER + sound);
            }
        }

        // The classes that derive straight from BaseModel<T>.
        private static List<Type> getModelTypes()
        {
            List<Type> models = new List<Type>();
            foreach (Type type in typeof(AssetLoaderHelper).Assembly.GetTypes())
            {
                Type baseType = type.BaseType;
                if (!type.IsAbstract && baseType != null && baseType.IsGenericType
                    && baseType.GetGenericTypeDefinition() == typeof(BaseModel<>))
                {
                    models.Add(type);
                }
            }
            models.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return models;
        }

        // Reads csv/<ModelClass>.csv into BaseModel<ModelClass>; a missing file leaves the table empty.
        private static void loadTable(Type model)
        {
            string fileName = CSV_FOLDER + model.Name + ".csv";
            TextAsset asset = Resources.Load<TextAsset>(CSV_FOLDER + model.Name);
            string text = asset == null ? null : asset.text;
            if (string.IsNullOrEmpty(text))
            {
                Debug.LogWarning("CSV table not found: " + fileName);
                return;
            }
            MethodInfo workWithData = typeof(BaseModel<>).MakeGenericType(model).GetMethod("workWithData", BindingFlags.Public | BindingFlags.Static);
            workWithData.Invoke(null, new object[] { text, true });
        }
    }
}
