/*
 * Logs an error-level message whenever its GameObject is destroyed.
 */
using UnityEngine;

public class TestOnDestroy : MonoBehaviour {

    void OnDestroy()
    {
        Debug.LogError("OnDestroy");
    }
}
