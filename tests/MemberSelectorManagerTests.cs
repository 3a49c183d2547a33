/*
 * Builds a member row template and a MemberSelectorManager inside one engine frame, gives the
 * manager a JSON list of three members while the game manager's own id is "1", and checks the
 * result. It checks that only the other two members get rows, each labelled with first and last
 * name. It also checks that nothing is selected at first, and that ticked rows come back as a JSON
 * list of member id and role id pairs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MemberSelectorManagerTests
{
    [Fact]
    public void SpawnedMembersOtherThanMeAreSentWithTheirRoles()
    {
        World.New();
        GameManager gameManager = null;
        MemberSelectorManager manager = null;
        EngineLoop.Build(() =>
        {
            new GameObject("Client", typeof(WS_Connection));
            gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            GameObject row = World.Template("Member");
            MemberSelector selector = row.AddComponent<MemberSelector>();
            selector.toggle = World.Add<Toggle>(row, "Toggle");
            World.Add<TextMeshProUGUI>(selector.toggle.gameObject, "Label");
            selector.dropdown = World.Add<TMP_Dropdown>(row, "Role");
            // Two options make dropdown value 1 a valid choice for the second row.
            selector.dropdown.AddOptions(new List<string> { "Participant", "Animator" });
            manager = new GameObject("Members").AddComponent<MemberSelectorManager>();
            manager.prefabMember = row;
        });
        // This is set after the frame that builds the objects and before SpawnMember, so member 1
        // is the one that gets no row.
        gameManager.idMember = "1";

        manager.SpawnMember("[{\"idMember\":1,\"firstname\":\"Ada\",\"lastname\":\"Roy\"}," +
                            "{\"idMember\":2,\"firstname\":\"Bea\",\"lastname\":\"Martin\"}," +
                            "{\"idMember\":3,\"firstname\":\"Cid\",\"lastname\":\"Noel\"}]");

        Assert.Equal(2, manager.memberSelectors.Count);
        Assert.Equal("Bea Martin", manager.memberSelectors[0].GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal("[]", manager.GetSelectedMembers());
        manager.memberSelectors[0].toggle.isOn = true;
        manager.memberSelectors[1].toggle.isOn = true;
        manager.memberSelectors[1].dropdown.value = 1;
        // Worked example: row 0 holds member 2 with its dropdown left at value 0 and gives idBrRl
        // 3; row 1 holds member 3 set to value 1 and gives idBrRl 2.
        Assert.Equal("[{\"idMb\":2,\"idBrRl\":3},{\"idMb\":3,\"idBrRl\":2}]", manager.GetSelectedMembers());
    }
}
