/*
 * Maps a material to a replacement and exposes an integer order.
 */
using UnityEngine;

namespace SoftMasking{
    public interface IMaterialReplacer{
        int order{get;}
        Material Replace(Material material);
    }
}
