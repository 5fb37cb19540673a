/*
 * Tracks at most MaxCount (3) live guards through a static instance that is set while the
 * component is enabled. Register makes the new guard and each listed guard ignore each other's
 * ribbons, then adds it. When the list is full it logs and returns false, and the calling guard
 * destroys itself. Start also registers guards already in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackGuardMgr : MonoBehaviour {
    public const int MaxCount = 3;

    public List<BlackGuard> guards;

    private static BlackGuardMgr cInst;

    private void OnEnable() {
        cInst = this;
    }

    private void OnDisable() {
        cInst = null;
    }

    private void Start() {
        object[] objs = FindObjectsOfType(typeof(BlackGuard));
        foreach (BlackGuard guard in objs) {
            Register(guard);
        }
    }

    public static BlackGuardMgr Inst {
        get { return cInst; }
    }

    public bool Register(BlackGuard guard) {
        if (guards.Count < MaxCount) {
            foreach (BlackGuard other in guards) {
                other.Cycle.IgnoreRibbon(guard.Ribbon);
                guard.Cycle.IgnoreRibbon(other.Ribbon);
            }

            guards.Add(guard);
            return true;
        }
        else {
            Debug.Log("BlackGuard Overflow");
            return false;
        }
    }
    
    public bool Unregister(BlackGuard guard) {
        int index = guards.IndexOf(guard);
        if (index >= 0) {
            guards.RemoveAt(index);
            return true;
        }
        
        return false;
    }
}
