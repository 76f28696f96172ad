/*
 * Keeps a house producing by calling StartJob on Start, after Deserialize, and one second after
 * its drops are claimed. StartJob itself does nothing unless the house is idle.
 */
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentMapObject))]
    public class EntityHouse : EntityProducer
    {
        protected override void Init()
        {
            base.Init();

            jobs.OnDropsClaimed += (_data) => { Controller.StartCoroutine(StartJobWithDelay()); };
        }

        private IEnumerator StartJobWithDelay()
        {
            // Waits one second after the claim before queuing the next job, running as a coroutine
            // on Controller.
            yield return new WaitForSeconds(1);
            StartJob();
        }

        public override void Start()
        {
            base.Start();

            StartJob();
        }

        public override void Deserialize(JsonObject _data)
        {
            base.Deserialize(_data);
            StartJob();
        }
    }
}
