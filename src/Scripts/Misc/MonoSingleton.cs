/*
 * Lazy per-type component singleton: the first access finds an existing T in the scene, or creates
 * a persistent GameObject to hold one.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace F{
   public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour{
      private static T _instance;
      private static object _lock = new object();

      private static bool applicationIsQuitting = false;
   
      public static T Instance{
         get{
            // After quit this returns null, so no new object is created during teardown. Callers
            // must handle null.
            if (applicationIsQuitting){
               return null;
            }
            lock (_lock){
               if (_instance == null){
                  _instance = (T) FindObjectOfType(typeof(T));

                  if (_instance == null){
                     var go = new GameObject("S_" + typeof(T).Name);
                     _instance = go.AddComponent<T>();

                     DontDestroyOnLoad(go);
                  }
               }

               return _instance;
            }
         }
      }

      public virtual void OnDestroy(){
      }

      protected virtual void OnApplicationQuit(){
         applicationIsQuitting = true;
      }
   }
}
