using System;
using UnityEngine;

internal class SyberioSpawnPoint : MonoBehaviour
{
    public bool IsPlayerSpawnPoint=false;
    public bool DestroyAfterSpawn = true;

    /// <summary>
    /// Instantiates the car prefab at this point's pose and marks it as the player car if this is a
    /// player spawn point. It throws if no SyberioCar comes out.
    /// </summary>
    public SyberioCar SpawnCar( string prefabPath )
    {
        SyberioCar car = null;
        GameObject loaded = null;

        var go = Resources.Load(prefabPath, typeof(GameObject));

        if ( null != go )
        {
            loaded = (GameObject)Instantiate(go, transform.position, transform.rotation);
            if (null != loaded)
            {
                car = loaded.GetComponent<SyberioCar>();
                if ( null != car )
                {
                    car.IsPlayerCar = IsPlayerSpawnPoint;
                }
            }
        }

        if (null == car)
        {
            throw new Exception("Failed to spawn a car at spawnpoint " + this.name);
        }

        // The marker is hidden even when it is kept.
        gameObject.SetVisible(false);

        if (DestroyAfterSpawn)
        {
            Destroy(this.gameObject);
        }

        return car;
    }
}
