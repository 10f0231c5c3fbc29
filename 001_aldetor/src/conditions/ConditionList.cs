/*
 * Combines Conditions with a logical AND: Evaluate stops at the first one that fails, and an empty
 * list evaluates to true. Serialize writes version 1, then the count, then each condition.
 */
using System;
using System.Collections.Generic;
using aldetor.util;
using UnityEngine;

namespace aldetor.conditions {

	[Serializable]
	public class ConditionList {
		private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(ConditionList), false);

		[SerializeField]
		private List<Condition> conditions = new List<Condition>();

		public bool Evaluate() {
			for (int i = 0; i < conditions.Count; i++) {
				if (!conditions[i].Evaluate()) {
					return false;
				}
			}
			return true;
		}

		public void Clear() {
			conditions.Clear();
		}

		public void Serialize(DataStream _stream) {
			// blob version
			_stream.Write(1);
			_stream.Write(conditions.Count);
			for (int i = 0; i < conditions.Count; i++) {
				conditions[i].Serialize(_stream);
			}
		}

		public void Deserialize(DataStream _stream) {
			int ver = _stream.ReadInt();
			if (ver == 1) {
				int count = _stream.ReadInt();
				conditions.Clear();
				for (int i = 0; i < count; i++) {
					Condition condition = new Condition();
					condition.Deserialize(_stream);
					conditions.Add(condition);
				}
			} else {
				// With an unknown version only an error is logged, the current list stays as it
				// was, and nothing more is read from the stream.
				log.Err("Unknown data blob version: " + ver);
			}
		}
	}
}
