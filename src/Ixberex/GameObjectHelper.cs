/*
 * Resolves a slash-separated path one segment at a time, recursing from root downward. With build
 * set, each missing segment is created as a new GameObject parented to the previous one, and a
 * created first segment is marked DontDestroyOnLoad when dontDestroy is set.
 */
using UnityEngine;

namespace Ixberex
{
	public class GameObjectHelper
	{
        public static GameObject FindGameObject(GameObject root , string path , bool build , bool dontDestroy)
        {
            if ( path == null || path.Length == 0 )
            {
                return null;
            }

            string[] subPath = path.Split('/');
            if (subPath == null || subPath.Length == 0)
            {
                return null;
            }

            // The walk starts under root, or with GameObject.Find on the first segment when root
            // is null.
            return FindGameObject(root, subPath, 0, build , dontDestroy);
        }

        public static GameObject FindGameObject(GameObject root , string[] subPath , int index , bool build , bool dontDestroy)
        {
            GameObject _obj = null;
            if (root == null)
            {
                // With no root, the first segment goes through GameObject.Find, which only returns
                // active objects.
                _obj = GameObject.Find(subPath[index]);
            }
            else
            {
                Transform _objTransform = root.transform.Find(subPath[index]);
                if (_objTransform != null)
                {
                    _obj = _objTransform.gameObject;
                }
            }

            if (_obj == null && build)
            {
                // A created object takes the segment's name, so a later call with the same path
                // finds it instead of building another.
                _obj = new GameObject(subPath[index]);
                if (root != null)
				    _obj.transform.SetParent(root.transform);
				
				//根节点需要DontDestroyOnLoad
                if (dontDestroy && index == 0)
                    GameObject.DontDestroyOnLoad(_obj);
            }

            if (_obj == null)
            {
                return null;
            }

            // Advancing index before the test makes a one-segment path return the first object
            // found.
            if ((++index) == subPath.Length)
            {
                return _obj;
            }

            return FindGameObject(_obj, subPath, index , build , dontDestroy);
        }
	}
}
