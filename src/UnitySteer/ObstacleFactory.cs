using UnityEngine;
namespace UnitySteer{
// factory method definition for obstacle instantiation
public delegate Obstacle ObstacleFactory(GameObject go);
}
