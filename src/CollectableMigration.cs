/*
 * Moves collectable progress kept as separate PlayerPrefs entries, one per known key, into the
 * single key list held by CollectableProgress. RequireMigration decides whether to run from the
 * cloud save: it returns true only when the cloud list stored under CollectableProgress.SAVE_KEY
 * is missing or empty. Migrate appends every known key that exists in PlayerPrefs and is not yet
 * in the progress list, then deletes those PlayerPrefs entries. It does not save, so the caller
 * persists the result afterwards, as the CollectableProgress constructor does.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;
using SdkIntegration.CloudSave;

public class CollectableMigration
{
    /// <summary>
    /// Only read here, to decide whether migration is needed; nothing is written to the cloud by
    /// this class.
    /// </summary>
    private readonly ICloudSave cloudSave;

    public CollectableMigration(ICloudSave cloudSave)
    {
        this.cloudSave = cloudSave;
    }
    
    public bool RequireMigration()
    {
        var savedList = cloudSave.GetList(CollectableProgress.SAVE_KEY);
        // An empty list counts the same as a missing one, so migration runs again on each start
        // while the cloud slot holds no keys. Later runs add nothing, because the first run
        // deleted the entries.
        return savedList == null || savedList.Count == 0;
    }
    
    public void Migrate(CollectableProgress collectableProgress)
    {
        // Only keys that exist as standalone PlayerPrefs entries are collected; the presence of
        // the entry is what counts, and its stored value is never read.
        var collectableKeys = GetAllKeys().Where(PlayerPrefs.HasKey).ToArray();
        // Filtering with HasKey keeps keyList free of duplicates when some keys were already
        // loaded from the combined save.
        var newKeys = collectableKeys.Where(key => !collectableProgress.HasKey(key)).ToArray();

        // AddRange writes straight to the public list, so OnProgressReported is not raised and no
        // cloud push follows for migrated keys.
        collectableProgress.keyList.AddRange(newKeys);
        
        // Every found entry is deleted, including ones skipped as already present, so a later
        // Migrate finds nothing for them.
        collectableKeys.ForEach(PlayerPrefs.DeleteKey);
    }

    /// <summary>
    /// Builds a new array from a fixed list of key strings on each call, so a caller can change the
    /// result without affecting later calls.
    /// </summary>
    public static string[] GetAllKeys()
    {
        return new[]
        {
            "d5c91293-0458-4c31-a24d-267fd309cd35",
            "22e1b1a7-e378-4d5c-8b8d-621566a52158",
            "56f89d35-0a59-453e-8a2c-a8d958261868",
            "dcad6429-a275-4e82-b3d5-c3ae7ee8e6b6",
            "606a35e1-f5f3-4e3c-8d75-d68cd55f2971",
            "551bd454-8074-41e9-8e75-e7af1325ea60",
            "18c982a5-cde7-4983-a00f-ff4d4847b39a",
            "493244fb-9aa4-42fa-9ea5-ec6fdaf2ad12",
            "b6e2d779-ac61-47a0-93b1-97dbaa195593",
            "22e7ed0b-e7c9-41eb-9873-3041c285b35f",
            "abfb6437-bc22-40f9-8afd-c20af5211e09",
            "661ad528-c191-4803-a894-188f4d401632",
            "f5abf417-1ded-47ab-a1d3-1f13eb5cda31",
            "8ddb37d2-da95-4e69-a6f8-1221778e227d",
            "12654e00-4e4e-4586-9d4b-ca255e4918ed",
            "942ce018-0845-494c-9d14-7710d38f135b",
            "950d7a03-a149-46e4-9c3c-f35397d14bfd",
            "6e64ac74-a9f3-4d14-b696-95919f2c9b18",
            "c0df3af8-1350-4f57-aa41-03078ff6dc6e",
            "c94a1b16-e058-4767-953d-e560986b84e5",
            "2c0b557c-9807-4e9c-8af8-d2c8925e2a7e",
            "c6cb7a90-36da-4ab2-863b-32aef4c424f4",
            "12bc6353-467d-4b48-8042-2440623be82f",
            "f7d650f8-36c3-4077-b9b6-dcd436f56288",
            "c5f9d29d-d27d-47b3-ba6b-f9f28fe3fbcc",
            "089f81ed-e68b-4d11-a871-0c808002b8f0",
            "e296d440-92ac-48a2-bb92-78532554965d",
            "ea91ce8b-7bc7-42b0-89c4-253d5b2d5dbd",
            "c20ea64f-bf35-43cc-9713-85181d1e33cf",
            "89099775-4767-4beb-be9e-519d473a39c7",
            "2d8710c0-0515-4c35-905e-f5453af31f92",
            "dba04cfc-05b6-4640-ab3d-223eaa6fe161",
            "62239399-80c0-424c-9758-3cf4795a68e7",
            "c1dd1a1d-7d3c-4abe-968c-f5fa57d77c31",
            "f25534aa-6212-4906-81e9-66af5df5b4aa",
            "fd72cbff-57c1-4d8f-9cba-021da4feeb47",
            "c107caa3-ebcf-4747-891c-cf4938519e7d",
            "de015419-b7d8-46ed-a37e-dd6b9d77c7a7",
            "3c752f1c-1185-402d-9572-99f5436eaf19",
            "3e27134c-c873-4312-ac84-ac881f1252da",
            "f83ba43d-66cc-4fc3-ab84-aefe21be199c",
            "2f57a662-b721-47c4-8c52-fd04e7cd3aaf",
            "089dec6f-cd29-4642-adfe-422acc1da74b",
            "c840d923-bd77-4441-913d-e41ff4e42706",
            "4d7df3d5-e36a-40ed-9215-88dc5aab057a",
            "497a8d28-31f7-41f8-96bb-561590f1b01e",
            "fd5cae50-947f-41f2-95b5-fe856166da28",
            "70032fff-0343-48f9-9832-c7a48bc6a98b",
            "b6a22540-dde8-42ad-80d5-adbaaa91b61e",
            "448d0bf8-8ed4-48a8-a970-b0f9a02d3d96",
            "b52da9ed-6807-4638-aaa1-3b0468b72816",
            "bb8039b3-affd-4500-893e-0fb0e90253ec",
            "d7859447-7cd6-4ce6-a430-3febf62987f0",
            "b4d6246e-eb36-43ba-bf83-2c75608cbf5c",
            "d5f2b1a1-96d1-42d1-98e1-820a1c00aff0",
            "45c9ec41-25d3-4247-82a0-e2e9ec8d03c7",
            "d361e14f-6515-4f03-8bac-813f63539b75",
            "9932ffc5-0c16-4782-b013-21041a093bca",
            "477b17ef-bcb9-42ad-8f19-b27d27c95957",
            "bebb12af-f169-468f-aa7f-3d8bc40744f1",
            "df19a022-f5a7-46b0-a535-6b40d3a01c04",
            "12b470b9-bfb3-4f53-8eea-c18c6221df0a",
            "eaf36f1e-8894-440c-9fb3-009831de8120",
            "0bbdf9f7-08cb-4cc0-9680-f547a717395c",
            "11623aa8-cdb9-4b02-90db-393c25969c1a",
            "c24a1cf4-c9eb-49dd-941e-109471563292",
            "4b896fc5-d533-40af-878d-400c54c300db",
            "a0a65914-d2ac-4b3e-b5a0-0fe89ea723ba",
            "1ff08b73-7718-45c0-abad-170a0df5843a",
            "d551cdb3-d16b-4197-951f-d5671975704f",
            "6a270a47-0b46-49e3-b023-97711695bf35",
            "b2bbe089-4ac8-4387-8486-836617fc2a41",
            "4cc1880e-30e4-4a54-a128-9c6e41113097",
            "cc18ed85-37c0-4ce9-8c4b-85ed3966884c",
            "76802009-f63d-4746-a15a-ccc93d609327",
            "42ba3260-7944-4b78-abeb-16218f0bac20",
            "6033e6f6-f587-4457-a299-42f85ea757a0",
            "a7aeee67-58a7-4857-b041-7855dcef5aee",
            "d9fbd2a5-05b8-4d01-9f96-e6f8c4ae3771",
            "4fa8b045-56f0-4d40-8240-c70dfee8a18b",
            "0b2c9cc5-9034-412e-9c4d-53fe84223629",
            "b8ad3472-100c-4f9c-8bed-0aac362a5b5d",
            "2d17f5db-6c6c-418b-91ed-235040f5cfbf",
            "c5bf2236-989b-41f8-98c5-4233221fc772",
            "22b84370-d324-4aee-84e1-8a8fdb213164",
            "f60f401b-a572-4709-8a92-d47ac42a7848",
            "fac24937-cae8-4703-b10b-4a6ee03dd073",
            "39115332-7a8c-423b-a05c-71631373d53a",
            "bab5d634-0dfc-4dba-871f-8ff4a0197ca0",
            "8f04ceab-9e9f-4ab8-89a2-c7bee158016d",
            "db9db185-9c68-499e-b107-a2857c305b1d",
            "65d17bdf-38cc-4ed9-b82c-437f54cb6e61",
            "288b31b6-7dcf-4d68-8823-6ab92328bdb7",
            "bca4d62c-5db6-4c74-a111-937e9ac53669",
        };
    }
}
