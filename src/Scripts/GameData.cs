/*
 * Looks up character definitions by id and builds a playable Character. The definition's prefab is
 * instantiated from Resources, alongside a holder prefab that carries the Character component.
 * Limbs are found by fixed child names on the instantiated body and handed with it to
 * Character.Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DiscoDave
{
	public class GameData
	{
		private const string LEFT_ARM = "LeftArm";
		private const string RIGHT_ARM = "RightArm";
		private const string LEFT_LEG = "LeftLeg";
		private const string RIGHT_LEG = "RightLeg";

		private IEnumerable<CharacterDef> _allCharacters;
		private Character _characterHolderPrefab;

		public GameData(IEnumerable<CharacterDef> allCharacters, Character characterPrefab)
		{
			_allCharacters = allCharacters;
			_characterHolderPrefab = characterPrefab;

		}

		public GameObject PrefabForCharacter(CharacterDef character)
		{
			// The as-cast yields null when nothing at PrefabPath loads as a GameObject.
			return Resources.Load(character.PrefabPath) as GameObject;
		}

		public Character BuildCharacter(string characterId)
		{
			var charDef = GetCharacterDefById(characterId);
			return BuildCharacter(charDef);
		}

		public CharacterDef GetCharacterDefById(string characterId)
		{
			// Returns default when no definition has a matching id.
			return _allCharacters.FirstOrDefault(x => x.Id.Equals(characterId));
		}

		public Character BuildCharacter(CharacterDef data)
		{
			var charPrefab = PrefabForCharacter(data);
			var charInstance = UnityEngine.Object.Instantiate(charPrefab);
			var charHolder = UnityEngine.Object.Instantiate(_characterHolderPrefab.gameObject);
			var character = charHolder.GetComponent<Character>();

			var body = charInstance.transform;
			// Transform.Find with a plain name searches only direct children, so each limb must be
			// an immediate child named exactly as these constants. A missing limb comes back null.
			var leftArm = body.Find(LEFT_ARM);
			var rightArm = body.Find(RIGHT_ARM);
			var leftLeg = body.Find(LEFT_LEG);
			var rightLeg = body.Find(RIGHT_LEG);
			character.Init(body, leftArm, rightArm, leftLeg, rightLeg);

			return character;
		}
	}
}
